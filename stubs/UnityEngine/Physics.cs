// Stand-in for UnityEngine.Physics: queries on the world bounds of live colliders, and trigger entry.
// The game casts only along the z axis (Vector3.forward) to ask what lies under a point, circle or box
// of the XY plane, so every cast here is such an area test swept along z.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Nearest(ray.origin, ray.direction, 0f, Vector3.zero, maxDistance, layerMask, out hitInfo);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Nearest(origin, direction, radius, Vector3.zero, maxDistance, layerMask, out hitInfo);
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            return All(origin, direction, radius, Vector3.zero, maxDistance, layerMask);
        }

        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask)
        {
            return All(center, direction, 0f, halfExtents, maxDistance, layerMask);
        }

        // Colliders that overlap the start shape are reported with distance 0 and point zero, as Unity does.
        static RaycastHit[] All(Vector3 o, Vector3 dir, float r, Vector3 he, float maxDistance, int mask)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Candidates(mask))
                if (Test(c.bounds, o, dir, r, he, maxDistance, out float d, out Vector3 p, out bool overlap))
                    hits.Add(new RaycastHit { collider = c, distance = overlap ? 0f : d, point = overlap ? Vector3.zero : p });
            return hits.ToArray();
        }

        // Single casts skip colliders that already overlap the start shape.
        static bool Nearest(Vector3 o, Vector3 dir, float r, Vector3 he, float maxDistance, int mask, out RaycastHit hit)
        {
            hit = default;
            bool found = false;
            foreach (Collider c in Candidates(mask))
                if (Test(c.bounds, o, dir, r, he, maxDistance, out float d, out Vector3 p, out bool overlap) && !overlap
                    && (!found || d < hit.distance))
                {
                    hit = new RaycastHit { collider = c, distance = d, point = p };
                    found = true;
                }
            return found;
        }

        static IEnumerable<Collider> Candidates(int mask)
        {
            foreach (Collider c in Host.AllComponents<Collider>())
                if (c.Live && (mask & (1 << c.gameObject.layer)) != 0) yield return c;
        }

        // Shape: a sphere of radius r (a point when r is 0) or a box of half extents he, swept along ±z.
        static bool Test(Bounds b, Vector3 o, Vector3 dir, float r, Vector3 he, float maxDistance,
            out float distance, out Vector3 point, out bool overlap)
        {
            Vector3 lo = b.min, hi = b.max;
            bool box = he != Vector3.zero, forward = dir.z >= 0;
            float cx = Mathf.Clamp(o.x, lo.x, hi.x), cy = Mathf.Clamp(o.y, lo.y, hi.y);
            float dx = o.x - cx, dy = o.y - cy, dz = o.z < lo.z ? lo.z - o.z : o.z > hi.z ? o.z - hi.z : 0f;
            float ez = box ? he.z : r;
            bool footprint = box
                ? o.x - he.x <= hi.x && o.x + he.x >= lo.x && o.y - he.y <= hi.y && o.y + he.y >= lo.y
                : dx * dx + dy * dy <= r * r;
            overlap = footprint && (box ? dz <= ez : dx * dx + dy * dy + dz * dz <= r * r);
            distance = Mathf.Max(0f, forward ? lo.z - o.z - ez : o.z - ez - hi.z);
            point = new Vector3(cx, cy, forward ? lo.z : hi.z);
            return footprint && (overlap || (forward ? lo.z > o.z : hi.z < o.z) && distance <= maxDistance);
        }

        // Pairs that overlapped at the last check, so OnTriggerEnter is sent once per entry.
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(new PairComparer());

        static Physics() { Host.OnReset += touching.Clear; }

        // Called by Host.Step after Update: every pair of live colliders on different objects that starts to
        // overlap (on the XY plane) and where either is a trigger or carries a Rigidbody gets OnTriggerEnter
        // sent to both sides' MonoBehaviours.
        internal static void CheckTriggers()
        {
            var live = new List<Collider>();
            var active = new List<bool>();
            foreach (Collider c in Host.AllComponents<Collider>())
                if (c.Live) { live.Add(c); active.Add(c.isTrigger || c.GetComponent<Rigidbody>() != null); }
            var now = new HashSet<(Collider, Collider)>(new PairComparer());
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                Bounds bi = live[i].bounds;
                for (int j = i + 1; j < live.Count; j++)
                {
                    if (!(active[i] || active[j]) || live[i].gameObject == live[j].gameObject || !bi.IntersectsXY(live[j].bounds)) continue;
                    var pair = (live[i], live[j]);
                    now.Add(pair);
                    if (!touching.Contains(pair)) entered.Add(pair);
                }
            }
            touching.Clear();
            touching.UnionWith(now);
            foreach (var (a, b) in entered)
            {
                if (a.Live && b.Live) Host.SendMessage(a.gameObject, "OnTriggerEnter", b, true);
                if (a.Live && b.Live) Host.SendMessage(b.gameObject, "OnTriggerEnter", a, true);
            }
        }

        sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) x, (Collider, Collider) y) { return ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2); }
            public int GetHashCode((Collider, Collider) p) { return RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2); }
        }
    }
}
