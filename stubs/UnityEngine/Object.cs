// Stand-in for the Unity engine: UnityEngine.Object (destroyed objects compare == null), Instantiate, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Instantiate rebuilds a GameObject's hierarchy and then copies its components' fields,
    /// pointing references into the original at the copy. Unity copies only serialized fields and
    /// gives nested serializable objects new instances. This stub copies every field of the
    /// component's own classes, private ones included, and shares any other referenced object
    /// outside the hierarchy instead of copying it.
    /// </summary>
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; } = "";

        static bool Alive(Object o) => (object)o != null && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null) return !Alive(b);
            if ((object)b == null) return !Alive(a);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static Object Instantiate(Object original) => Clone(original, null, false, default, default);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, default, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Instantiate((Object)original, position, rotation);

        // Removed at the end of the frame.
        public static void Destroy(Object obj) { if (obj) Host.doomed.Add(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.keepOnLoad = true;
        }

        static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Component c)
            {
                var copy = (GameObject)Clone(c.gameObject, parent, place, position, rotation);
                return copy.components[c.gameObject.components.IndexOf(c)];
            }
            if (!(original is GameObject go))
            {
                // This is a member-by-member copy, so arrays and other objects it holds are shared
                // with the original, whereas Unity copies the object's serialized data.
                var copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            // Components get no Awake until the whole hierarchy is built and its fields are copied.
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            Host.deferring++;
            try
            {
                root = CopyTree(go, map);
                foreach (var pair in map)
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            finally { Host.deferring--; }
            root.name = go.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, false);
            else
            {
                root.transform.position = place ? position : go.transform.position;
                root.transform.rotation = place ? rotation : go.transform.rotation;
            }
            Host.Awaken(root);
            return root;
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name) { active = src.active };
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.CopyLocal(src.transform);
            foreach (var c in src.components)
                if (!(c is Transform)) map[c] = dst.AddComponent(c.GetType());
            foreach (Transform child in src.transform)
                CopyTree(child.gameObject, map).transform.SetParent(dst.transform, false);
            return dst;
        }

        // Every instance field of the component's own classes, with references into the original
        // hierarchy pointed at the copy.
        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(all)) f.SetValue(to, Remap(f.GetValue(from), map));
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out var mapped)) return mapped;
            if (value is UnityEventBase e) return e.CloneRemapped(o => o != null && map.TryGetValue(o, out var n) ? n : o);
            if (value is Array a && a.Rank == 1)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}
