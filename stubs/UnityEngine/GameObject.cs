// Stand-in for the Unity engine: GameObject, its components, activation and component searches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, keepOnLoad;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { go = this });
            Host.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// No OnEnable or OnDisable is sent here, unlike Unity: turning on only runs Awake for
        /// behaviours not yet awoken, and turning off ends the coroutines of objects now inactive.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (value) Host.Awaken(this);
            else Host.StopInactiveRoutines();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Host.behaviours.Add(mb);
                if (activeInHierarchy) Host.Awake(mb);
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        // Depth first, this object first (searched even when inactive); inactive children and their
        // subtrees only when includeInactive.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var found = new List<Component>();
            Collect(typeof(T), includeInactive, found, true);
            return found.Count > 0 ? (T)(object)found[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<Component>();
            Collect(typeof(T), includeInactive, found, false);
            return found.ConvertAll(c => (T)(object)c).ToArray();
        }

        void Collect(Type type, bool includeInactive, List<Component> found, bool firstOnly)
        {
            foreach (var c in components)
            {
                if (!type.IsInstanceOfType(c)) continue;
                found.Add(c);
                if (firstOnly) return;
            }
            foreach (Transform child in transform)
            {
                if (!includeInactive && !child.gameObject.active) continue;
                child.gameObject.Collect(type, includeInactive, found, firstOnly);
                if (firstOnly && found.Count > 0) return;
            }
        }

        /// <summary>
        /// A name with '/' is compared whole here, while Unity treats it as a path through the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var go in Host.objects)
                if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }
}
