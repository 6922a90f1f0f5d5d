// Stand-in for DG.Tweening.DOTween: Kill by target, plus the tween list ticked on unscaled time.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        // Kills every live tween whose target is targetOrId; OnComplete does not run.
        public static int Kill(object targetOrId)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.alive && ReferenceEquals(t.target, targetOrId))
                {
                    t.Stop();
                    n++;
                }
            }
            tweens.RemoveAll(t => !t.alive);
            return n;
        }

        internal static void Add(Tween t)
        {
            // Re-subscribing keeps exactly one handler of each.
            Host.LateTick -= Tick;
            Host.LateTick += Tick;
            Host.OnReset -= tweens.Clear;
            Host.OnReset += tweens.Clear;
            tweens.Add(t);
        }

        static void Tick(float unscaledDt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.alive)
                {
                    continue;
                }
                if (t.TargetGone)
                {
                    t.alive = false;
                    continue;
                }
                if (t.Advance(unscaledDt))
                {
                    t.alive = false;
                    t.onComplete?.Invoke();
                }
            }
            tweens.RemoveAll(t => !t.alive);
        }
    }
}
