// Stand-in for DG.Tweening.ABSSequentiable, Tween, Tweener, TweenCallback and RotateMode.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum RotateMode { FastBeyond360 }

    public abstract class ABSSequentiable
    {
    }

    public abstract class Tween : ABSSequentiable
    {
        // The object the shortcut was called on (a Transform, a Graphic/Image).
        public object target;

        internal TweenCallback onComplete;
        internal float duration;
        internal int loops = 1;          // < 0 or int.MaxValue: practically endless
        internal float elapsed;
        internal int loopsDone;
        internal bool started;
        internal bool alive = true;

        // Reads the start value (at the tween's first update).
        internal abstract void Capture();
        // Writes the value for eased progress k in [0, 1]; k == 1 writes the end value exactly.
        internal abstract void Apply(float k);

        internal bool TargetGone
        {
            get
            {
                return target is UnityEngine.Object o && o == null
                    || target is UnityEngine.Component c && c.gameObject == null;
            }
        }

        // Advances by dt unscaled seconds; returns true when the tween has just completed.
        internal bool Advance(float dt)
        {
            if (!started)
            {
                started = true;
                Capture();
            }
            elapsed += dt;
            while (elapsed >= duration)
            {
                loopsDone++;
                if (loops >= 0 && loopsDone >= loops)
                {
                    Apply(1f);
                    return true;
                }
                if (duration <= 0f)
                {
                    elapsed = 0f;
                    break;
                }
                elapsed -= duration;
            }
            float t = duration > 0f ? elapsed / duration : 0f;
            Apply(1f - (1f - t) * (1f - t)); // OutQuad
            return false;
        }

        // Stops the tween where it is; OnComplete does not run.
        internal void Stop()
        {
            alive = false;
        }
    }

    public abstract class Tweener : Tween
    {
    }

    // A tweener over one value read and written through delegates.
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> get;
        readonly Action<T> set;
        readonly Func<T, T, float, T> lerp;
        readonly T end;
        T start;

        internal ValueTweener(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target;
            this.get = get;
            this.set = set;
            this.end = end;
            this.duration = duration;
            this.lerp = lerp;
            DOTween.Add(this);
        }

        internal override void Capture()
        {
            start = get();
        }

        internal override void Apply(float k)
        {
            set(k >= 1f ? end : lerp(start, end, k));
        }
    }
}
