// Stand-in for UnityEngine.AudioBehaviour and AudioSource: no sound, a log of what was played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioBehaviour : Behaviour { }

    public sealed class AudioSource : AudioBehaviour
    {
        bool playing, paused;
        internal readonly List<AudioClip> played = new List<AudioClip>();

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        /// <summary>
        /// Never ends by itself, unlike Unity, where a non-looping clip finishes.
        /// </summary>
        public bool isPlaying { get { return playing && !paused; } }

        public void Play() { playing = true; paused = false; if (clip != null) played.Add(clip); }
        public void PlayOneShot(AudioClip clip) { if (clip != null) played.Add(clip); }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }
    }
}
