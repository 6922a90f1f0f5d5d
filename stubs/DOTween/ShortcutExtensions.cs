// Stand-in for DG.Tweening.ShortcutExtensions: the Transform shortcuts and DOKill.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // The scripts never snap (CanvasFightHelp1 passes false).
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<Vector3>(target, () => target.position, v => target.position = v,
                endValue, duration, Vector3.Lerp);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(target, () => target.localPosition, v => target.localPosition = v,
                endValue, duration, Vector3.Lerp);
        }

        // Interpolates Euler angles over the whole difference, as FastBeyond360 does (so 360 is a full turn).
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return new ValueTweener<Vector3>(target, () => EulerOf(target.rotation),
                v => target.rotation = Quaternion.Euler(v), endValue, duration, Vector3.Lerp);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return new ValueTweener<Vector3>(target, () => target.localScale, v => target.localScale = v,
                new Vector3(endValue, endValue, endValue), duration, Vector3.Lerp);
        }

        // The scripts never ask for complete, so the tweens are only stopped.
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target);
        }

        // Euler angles (degrees, Unity's z-x-y order) of a rotation, all three axes.
        static Vector3 EulerOf(Quaternion q)
        {
            float sx = Mathf.Clamp(2f * (q.w * q.x - q.y * q.z), -1f, 1f);
            float x = System.MathF.Asin(sx) * Mathf.Rad2Deg;
            float y = Mathf.Atan2(2f * (q.w * q.y + q.x * q.z), 1f - 2f * (q.x * q.x + q.y * q.y)) * Mathf.Rad2Deg;
            float z = Mathf.Atan2(2f * (q.w * q.z + q.x * q.y), 1f - 2f * (q.x * q.x + q.z * q.z)) * Mathf.Rad2Deg;
            return new Vector3(x, y, z);
        }
    }
}
