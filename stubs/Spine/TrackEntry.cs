// Stand-in for Spine.TrackEntry: one animation playing on one track.
namespace Spine
{
    public class TrackEntry
    {
        bool completed;

        internal TrackEntry(Animation animation, bool loop)
        {
            Animation = animation;
            Loop = loop;
        }

        public Animation Animation { get; private set; }

        internal bool Loop { get; private set; }
        internal float TrackTime { get; private set; }

        // Advances the entry; true when a cycle ends in this step (every cycle when looping,
        // once when not; a non-looping entry then stays at its end).
        internal bool Advance(float dt)
        {
            float d = Animation.DefaultDuration;
            float before = TrackTime;
            TrackTime += dt;
            if (Loop)
            {
                return d <= 0f ? dt > 0f : (int)(before / d) != (int)(TrackTime / d);
            }
            if (completed || TrackTime < d)
            {
                return false;
            }
            completed = true;
            return true;
        }
    }
}
