// Stand-in for the Unity engine: Transform and RectTransform. World position and rotation compose
// through the parents.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        private Vector3 localPos;
        private Quaternion localRot = Quaternion.identity;
        private Vector3 scale = new Vector3(1, 1, 1);

        public Transform parent => parentTransform;

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            // Only position and rotation are kept here; Unity also adjusts localScale so the world
            // scale stays when worldPositionStays is true.
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
            }
        }

        internal void detach()
        {
            parentTransform = null;
            children = new List<Transform>();
        }

        internal void takeOver(Transform old)
        {
            parentTransform = old.parentTransform;
            if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            children = old.children;
            foreach (Transform child in children) child.parentTransform = this;
            localPos = old.localPos;
            localRot = old.localRot;
            scale = old.scale;
        }

        // Direct children, inactive ones too.
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        public Transform GetChild(int index) => children[index];

        public int childCount => children.Count;

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        private Vector3 toWorld(Vector3 p)
        {
            Vector3 inParent = localPos + localRot * Vector3.Scale(scale, p);
            return parentTransform == null ? inParent : parentTransform.toWorld(inParent);
        }

        private Vector3 toLocal(Vector3 world)
        {
            Vector3 inParent = parentTransform == null ? world : parentTransform.toLocal(world);
            Vector3 p = Quaternion.Inverse(localRot) * (inParent - localPos);
            return new Vector3(p.x / scale.x, p.y / scale.y, p.z / scale.z);
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPos : parentTransform.toWorld(localPos);
            set => localPos = parentTransform == null ? value : parentTransform.toLocal(value);
        }

        public Vector3 localPosition { get => localPos; set => localPos = value; }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRot : parentTransform.rotation * localRot;
            set => localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

        public Vector3 localScale { get => scale; set => scale = value; }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        public Vector3 right => rotation * Vector3.right;

        public void SetPositionAndRotation(Vector3 pos, Quaternion rot)
        {
            position = pos;
            rotation = rot;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        /// <summary>
        /// The rect is always centred on the transform in this stub, as if the pivot sat in the
        /// middle; Unity places it by the pivot.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
