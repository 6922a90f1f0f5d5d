// Stand-in for Spine.Animation: a named animation with its duration.
namespace Spine
{
    public class Animation
    {
        // The scripts read both the lower-case field and the property.
        public string name;
        internal float duration;

        internal Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }

        public string Name
        {
            get { return name; }
        }
    }
}
