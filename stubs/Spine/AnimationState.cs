// Stand-in for Spine.AnimationState: one entry per track, Complete raised at the end of each cycle.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Complete;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        // Replaces the track's current entry; nothing is raised until the next Update.
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            if (animationName == null)
            {
                throw new ArgumentNullException(nameof(animationName));
            }
            var entry = new TrackEntry(new Animation(animationName), loop);
            while (tracks.Count <= trackIndex)
            {
                tracks.Add(null);
            }
            tracks[trackIndex] = entry;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex >= 0 && trackIndex < tracks.Count)
            {
                tracks[trackIndex] = null;
            }
        }

        public void ClearTracks()
        {
            tracks.Clear();
        }

        internal TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        // Advances every track by dt, then raises Complete for each entry that ended a cycle.
        internal void Update(float dt)
        {
            var completed = new List<TrackEntry>();
            foreach (TrackEntry entry in tracks)
            {
                if (entry != null && entry.Advance(dt))
                {
                    completed.Add(entry);
                }
            }
            foreach (TrackEntry entry in completed)
            {
                Complete?.Invoke(entry);
            }
        }
    }
}
