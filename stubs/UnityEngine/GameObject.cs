// Stand-in for Unity's engine: GameObject hierarchy, Component, Behaviour, Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> parts = new List<Component>();
        internal bool self = true, keep;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Type tt = Array.Find(components, c => typeof(Transform).IsAssignableFrom(c)) ?? typeof(Transform);
            Component t = (Component)Activator.CreateInstance(tt);
            t.go = this;
            parts.Add(t);
            UnityHost.objects.Add(this);
            foreach (Type c in components)
                if (c != tt)
                    AddComponent(c);
        }

        public Transform transform
        {
            get { return (Transform)parts[0]; }
        }

        public bool activeSelf
        {
            get { return self; }
        }

        public bool activeInHierarchy
        {
            get { return self && (transform.up == null || transform.up.go.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (self == value)
                return;
            bool was = activeInHierarchy;
            self = value;
            UnityHost.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            parts.Add(c);
            if (activeInHierarchy && c is MonoBehaviour)
                UnityHost.Wake((MonoBehaviour)c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in parts)
                if (c is T)
                    return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return parts.Find(c => type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in parts)
                if (c is T)
                    list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject g, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !g.activeInHierarchy)
                return;
            foreach (Component c in g.parts)
                if (c is T)
                    list.Add((T)(object)c);
            foreach (Transform k in g.transform.kids)
                Collect(k.go, list, includeInactive);
        }

        /// <summary>
        /// This stub matches the whole name only, while Unity's GameObject.Find also accepts a
        /// slash-separated path.
        /// </summary>
        public static GameObject Find(string name)
        {
            return UnityHost.objects.Find(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>
        /// This stub silently drops a message that has no matching method, whereas Unity's
        /// SendMessage logs an error by default when nothing receives it.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy)
                return;
            foreach (Component c in parts.ToArray())
                if (c is MonoBehaviour)
                    UnityHost.Send(c, methodName, value);
        }

        public void SendMessageUpwards(string methodName, object value = null)
        {
            for (Transform t = transform; t != null; t = t.up)
                t.go.SendMessage(methodName, value);
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go.transform; }
        }

        public override string name
        {
            get { return go.name; }
            set { go.name = value; }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return go.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return go.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return go.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName, object value = null)
        {
            go.SendMessage(methodName, value);
        }

        public void SendMessageUpwards(string methodName, object value = null)
        {
            go.SendMessageUpwards(methodName, value);
        }
    }

    public class Behaviour : Component
    {
        internal bool on = true;

        public bool enabled
        {
            get { return on; }
            set
            {
                if (on == value)
                    return;
                on = value;
                UnityHost.EnabledChanged(this);
            }
        }
    }

    public class Transform : Component
    {
        internal Transform up;
        internal List<Transform> kids = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        /// <summary>
        /// This stub returns the local rotation and ignores parent rotations, which Unity combines
        /// into the world rotation.
        /// </summary>
        public Quaternion rotation
        {
            get { return localRotation; }
            set { localRotation = value; }
        }

        /// <summary>
        /// This stub forms the world position by adding local positions up the parent chain,
        /// without applying the parent rotation and scale as Unity does.
        /// </summary>
        public Vector3 position
        {
            get { return up == null ? localPosition : up.position + localPosition; }
            set { localPosition = up == null ? value : value - up.position; }
        }

        public Transform parent
        {
            get { return up; }
            set { SetParent(value); }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool was = go.activeInHierarchy;
            Vector3 pos = position;
            if (up != null)
                up.kids.Remove(this);
            up = p;
            if (p != null)
                p.kids.Add(this);
            if (worldPositionStays)
                position = pos;
            UnityHost.ActiveChanged(go, was);
        }

        public Transform root
        {
            get { return up == null ? this : up.root; }
        }

        public int childCount
        {
            get { return kids.Count; }
        }

        public Transform GetChild(int index)
        {
            return kids[index];
        }

        /// <summary>
        /// This stub looks only at direct children with an exact name, while Unity's Transform.Find
        /// also follows slash-separated paths.
        /// </summary>
        public Transform Find(string n)
        {
            return kids.Find(k => k.name == n);
        }
    }

    public class RectTransform : Transform
    {
    }
}
