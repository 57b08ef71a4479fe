// Stand-in for Unity's engine (not Unity): box colliders, rigidbodies moved by the scripts, layers
// and ray casts against the colliders of the scene.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        /// <summary>
        /// The distance along the ray (origin and normalized direction in world space) at which it
        /// enters the collider, or null when it misses or starts inside.
        /// </summary>
        internal virtual float? Intersect(Vector3 origin, Vector3 direction)
        {
            return null;
        }
    }

    /// <summary>
    /// A box with a center and a size in its object's local space.
    /// </summary>
    public class BoxCollider : Collider
    {
        public BoxCollider()
        {
            size = Vector3.one;
        }

        public Vector3 center { get; set; }

        public Vector3 size { get; set; }

        internal override float? Intersect(Vector3 origin, Vector3 direction)
        {
            var o = transform.InverseTransformPoint(origin) - center;
            var d = transform.InverseTransformVector(direction);
            float[] from = { o.x, o.y, o.z }, along = { d.x, d.y, d.z }, half = { size.x / 2, size.y / 2, size.z / 2 };
            double enter = double.NegativeInfinity, exit = double.PositiveInfinity;
            for (var axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(along[axis]) < 1e-9)
                {
                    if (Math.Abs(from[axis]) > half[axis])
                    {
                        return null;
                    }

                    continue;
                }

                var t1 = (-half[axis] - from[axis]) / along[axis];
                var t2 = (half[axis] - from[axis]) / along[axis];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }

            return enter <= exit && enter >= 0 ? (float?)enter : null;
        }
    }

    public class Rigidbody : Component
    {
        public Rigidbody()
        {
            detectCollisions = true;
        }

        public bool detectCollisions { get; set; }

        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }

        public void MoveRotation(Quaternion rotation)
        {
            transform.rotation = rotation;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }

        public float distance { get; internal set; }
    }

    public struct LayerMask
    {
        /// <summary>
        /// The project's layer names, by index.
        /// </summary>
        private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "ArcheryTargets" };

        private int value;

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(names, layerName);
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        /// <summary>
        /// The nearest collider that the ray meets within maxDistance, among the colliders of
        /// active objects on the mask's layers whose rigidbody, if any, detects collisions.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            var normalized = direction.normalized;
            foreach (var collider in Engine.SceneComponents<Collider>())
            {
                if (!collider.gameObject.activeInHierarchy || (layerMask & (1 << collider.gameObject.layer)) == 0
                    || !DetectsCollisions(collider.transform))
                {
                    continue;
                }

                var distance = collider.Intersect(origin, normalized);
                if (distance <= maxDistance && (hitInfo.collider == null || distance < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = collider, distance = distance.Value };
                }
            }

            return hitInfo.collider != null;
        }

        /// <summary>
        /// A collider belongs to the nearest rigidbody on its object or a parent.
        /// </summary>
        private static bool DetectsCollisions(Transform transform)
        {
            var body = transform.GetComponent<Rigidbody>();
            return body != null ? body.detectCollisions : transform.parent == null || DetectsCollisions(transform.parent);
        }
    }
}
