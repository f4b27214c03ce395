// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour and the Transform hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go?.name; set { if (go != null) go.name = value; } }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartRoutine(this, routine);

        // Stops the coroutines this behaviour started with that very enumerator.
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in Host.routines)
                if (co.owner == this && co.root == routine) co.done = true;
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentT;
        readonly List<Transform> children = new List<Transform>();
        Vector3 localPos, localScl = Vector3.one;
        Quaternion localRot = Quaternion.identity;

        internal Transform() { }

        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.position + parentT.rotation * Mul(parentT.lossyScale, localPos);
            set => localPos = parentT == null ? value : Div(Quaternion.Inverse(parentT.rotation) * (value - parentT.position), parentT.lossyScale);
        }

        public Quaternion rotation
        {
            get => parentT == null ? localRot : parentT.rotation * localRot;
            set => localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        Vector3 lossyScale => parentT == null ? localScl : Mul(parentT.lossyScale, localScl);

        public Transform parent { get => parentT; set => SetParent(value); }
        internal Transform root => parentT == null ? this : parentT.root;

        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            parentT?.children.Remove(this);
            parentT = parent;
            parent?.children.Add(this);
            // Only position and rotation are kept; localScale stays as it was, so under a scaled
            // parent the world scale changes, where Unity also adjusts the scale.
            if (worldPositionStays) { position = pos; rotation = rot; }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // Rotation about the object's own axes, as Unity's default Space.Self.
        public void Rotate(float xAngle, float yAngle, float zAngle) => localRot = localRot * Quaternion.Euler(xAngle, yAngle, zAngle);
        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position, Vector3.up);

        internal void CopyLocal(Transform t) { localPos = t.localPos; localRot = t.localRot; localScl = t.localScl; }
        internal void Detach() { parentT?.children.Remove(this); parentT = null; }

        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }
}
