// Stand-in for Spine.Unity.SkeletonDataAsset: the duration of each animation (1 s unless set).
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        internal const float DefaultDuration = 1f;

        readonly Dictionary<string, float> durations = new Dictionary<string, float>();

        // Host side: sets how long the named animation lasts.
        public void SetDuration(string animation, float seconds)
        {
            durations[animation] = seconds;
        }

        internal static float DurationOf(SkeletonDataAsset asset, string animation)
        {
            return asset != null && asset.durations.TryGetValue(animation, out float s) ? s : DefaultDuration;
        }
    }
}
