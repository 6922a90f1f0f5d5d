// Stand-in for Spine.Unity.SkeletonDataAsset: the skeleton data an animated object is built from.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
    }
}
