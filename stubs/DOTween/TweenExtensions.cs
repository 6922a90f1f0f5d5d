// Stand-in for DG.Tweening.TweenExtensions and TweenSettingsExtensions (Kill, OnComplete, SetLoops).
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        // The scripts never ask for complete, so the tween is only stopped.
        public static void Kill(this Tween t, bool complete = false)
        {
            t.Stop();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        // Plays the tween `loops` times, restarting from the start value each time (-1: endless).
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            return t;
        }
    }
}
