// Stand-in for UnityEngine.Ray and UnityEngine.RaycastHit.
namespace UnityEngine
{
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

        public Vector3 origin { get; set; }
        /// <summary>
        /// In this stub, setting direction stores the vector as given and only the constructor
        /// normalizes it; Unity's setter normalizes it too.
        /// </summary>
        public Vector3 direction { get; set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Vector3 point { get; set; }
        public float distance { get; set; }
    }
}
