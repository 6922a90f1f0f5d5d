// Stand-in for Spine.Animation: a named animation; every animation lasts DefaultDuration.
namespace Spine
{
    public class Animation
    {
        // The scripts read both the lower-case field and the property.
        public string name;
        internal const float DefaultDuration = 1f;

        internal Animation(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }
    }
}
