// Stand-in for the engine's Transform: a parent/child tree with position, rotation and scale in
// local and world space.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Stores local position, rotation and scale and derives the world values on each read by
    /// walking up parent_t; world setters convert back through the parent, and SetParent tells
    /// World about activity changes.
    /// </summary>
    public class Transform : Component
    {
        internal Transform parent_t;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parent_t; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parent_t != null)
                    t = t.parent_t;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string name)
        {
            // Only direct children are matched, by exact name; Unity's Find also follows
            // slash-separated paths into deeper children.
            foreach (Transform c in children)
                if (c.name == name)
                    return c;
            return null;
        }

        public void SetParent(Transform new_parent)
        {
            SetParent(new_parent, true);
        }

        public void SetParent(Transform new_parent, bool world_position_stays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool was_active = gameObject.activeInHierarchy;
            if (parent_t != null)
                parent_t.children.Remove(this);
            parent_t = new_parent;
            if (new_parent != null)
                new_parent.children.Add(this);
            if (world_position_stays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = new_parent != null ? new_parent.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            World.ActiveChanged(gameObject, was_active);
        }

        static float Div(float a, float b)
        {
            return b == 0 ? a : a / b;
        }

        public Vector3 position
        {
            get { return parent_t == null ? localPosition : parent_t.TransformPoint(localPosition); }
            set { localPosition = parent_t == null ? value : parent_t.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parent_t == null ? localRotation : parent_t.rotation * localRotation; }
            set { localRotation = parent_t == null ? value : Quaternion.Inverse(parent_t.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return parent_t == null ? localScale : Vector3.Scale(parent_t.lossyScale, localScale); }
        }

        // Setting right turns the object about z so that its x axis points that way.
        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            // Unity turns the x axis onto the value in 3D; this stub ignores the value's z.
            set { rotation = Quaternion.AngleAxis(Mathf.Atan2(value.y, value.x) * Mathf.Rad2Deg, Vector3.forward); }
        }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            return position + rotation * Vector3.Scale(lossyScale, p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public void Rotate(Vector3 euler_angles)
        {
            localRotation = localRotation * Quaternion.Euler(euler_angles);
        }

        public void Rotate(float x, float y, float z)
        {
            Rotate(new Vector3(x, y, z));
        }
    }
}
