// Stand-in for Spine.Skeleton: only the facing (FlipX, Spine 3.6).
namespace Spine
{
    public class Skeleton
    {
        public bool FlipX { get; set; }
    }
}
