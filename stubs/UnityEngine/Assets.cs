// Stand-in for UnityEngine's plain asset types: Sprite, Material, AudioClip, Motion, AnimationClip, ScriptableObject.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public float pixelsPerUnit { get; internal set; } = 100f;
        internal Vector2 pixelSize = new Vector2(100, 100);
    }

    public class Material : Object { }

    public sealed class AudioClip : Object { }

    public class Motion : Object { }

    public sealed class AnimationClip : Motion { }

    public class ScriptableObject : Object { }
}
