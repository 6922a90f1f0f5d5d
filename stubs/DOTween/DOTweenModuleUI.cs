// Stand-in for DG.Tweening.DOTweenModuleUI: DOFade on a Graphic (Image, Text).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        // Tweens color.a to endValue; the target is the Graphic itself.
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new ValueTweener<float>(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration, (a, b, k) => a + (b - a) * k);
        }
    }
}
