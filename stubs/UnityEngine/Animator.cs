// Stand-in for UnityEngine.Animator and the legacy UnityEngine.Animation: they record what was asked
// (no state machine runs; the host calls a clip's events itself).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        internal string state;
        internal float stateTime;
        internal bool stopped;
        internal readonly List<string> triggers = new List<string>();
        internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void Play(string stateName) { PlayInFixedTime(stateName, 0, 0f); }
        /// <summary>
        /// The layer is ignored, unlike Unity, where it selects the layer.
        /// </summary>
        public void PlayInFixedTime(string stateName, int layer, float fixedTime) { state = stateName; stateTime = fixedTime; stopped = false; }
        /// <summary>
        /// Each call adds an entry; Unity keeps one flag per trigger.
        /// </summary>
        public void SetTrigger(string name) { triggers.Add(name); }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public void Stop() { stopped = true; }
    }

    public sealed class Animation : Behaviour
    {
        internal readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        internal string playing;

        public void AddClip(AnimationClip clip, string newName) { clips[newName] = clip; }

        public bool Play(string animation)
        {
            if (!clips.ContainsKey(animation)) return false;
            playing = animation;
            return true;
        }

        public void Stop() { playing = null; }
    }
}
