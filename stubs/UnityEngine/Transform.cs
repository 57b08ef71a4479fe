// Stand-in for Unity's engine (not Unity): transforms with a parent hierarchy, and the rect
// transform of UI objects.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Transform()
        {
            localRotation = Quaternion.identity;
            localScale = Vector3.one;
        }

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; }

        public Vector3 localScale { get; set; }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        /// <summary>
        /// Setting the parent keeps the world position and rotation.
        /// </summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                var worldPosition = position;
                var worldRotation = rotation;
                var wasActive = gameObject.activeInHierarchy;
                if (parentTransform != null)
                {
                    parentTransform.children.Remove(this);
                }

                // Only the world position and rotation are kept here. Unity's parent setter also
                // changes the local scale so that the world scale stays the same, but this stub
                // leaves localScale as it was.
                parentTransform = value;
                if (value != null)
                {
                    value.children.Add(this);
                }

                position = worldPosition;
                rotation = worldRotation;
                Engine.Activation(gameObject, wasActive);
            }
        }

        /// <summary>
        /// Turns by Euler angles in local space.
        /// </summary>
        public void Rotate(Vector3 eulerAngles)
        {
            localRotation = localRotation * Quaternion.Euler(eulerAngles);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            var inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parent == null ? inParent : parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var inParent = parent == null ? point : parent.InverseTransformPoint(point);
            return Unscale(Quaternion.Inverse(localRotation) * (inParent - localPosition));
        }

        /// <summary>
        /// A world direction in local space, scale included, so lengths along it keep their world
        /// measure.
        /// </summary>
        public Vector3 InverseTransformVector(Vector3 vector)
        {
            var inParent = parent == null ? vector : parent.InverseTransformVector(vector);
            return Unscale(Quaternion.Inverse(localRotation) * inParent);
        }

        internal override void Reset()
        {
            base.Reset();
            parentTransform = null;
            children = new List<Transform>();
        }

        private Vector3 Unscale(Vector3 vector)
        {
            return new Vector3(vector.x / localScale.x, vector.y / localScale.y, vector.z / localScale.z);
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// In this stub the three values are stored separately. In Unity, sizeDelta and the offsets
        /// are linked, so setting one of them changes the others.
        /// </summary>
        public Vector2 sizeDelta { get; set; }

        public Vector2 offsetMin { get; set; }

        public Vector2 offsetMax { get; set; }
    }
}
