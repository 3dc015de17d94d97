// Stand-in for Unity's engine: the host-facing driver (frames, time, scene loads, keys, posts, reset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class UnityHost
    {
        /// <summary>
        /// Each Frame advances the clock and Time.deltaTime by this fixed step, whereas in Unity
        /// they follow real elapsed time.
        /// </summary>
        public static float frameTime = 0.05f;
        public static Action<string> SceneBuilder;
        public static List<string> log = new List<string>();

        internal class Pending
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double at;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> toDestroy = new List<Object>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<Pending> invokes = new List<Pending>();
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static double now;
        internal static string level;
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static List<Action> posted = new List<Action>();
        static List<string> scenes = new List<string>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int frame;

        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray())
                if (g.transform.up == null)
                    Kill(g);
            objects.Clear();
            toDestroy.Clear();
            routines.Clear();
            invokes.Clear();
            posted.Clear();
            pressed.Clear();
            down.Clear();
            level = null;
            now = 0;
            frame = 0;
            Time.deltaTime = 0;
            Random.seed = 0;
            PlayerPrefs.prefs.Clear();
            Application.loadedLevelName = "";
            log.Clear();
        }

        public static void Frame()
        {
            frame++;
            now += frameTime;
            Time.deltaTime = frameTime;
            down = pressed;
            pressed = new HashSet<KeyCode>();
            Action[] actions = posted.ToArray();
            posted.Clear();
            foreach (Action a in actions)
                Guard(a);
            Each("Start");
            Each("Update");
            foreach (Pending p in invokes.ToArray())
                if (now + 1e-6 >= p.at)
                {
                    invokes.Remove(p);
                    Send(p.owner, p.method);
                }
            foreach (Coroutine c in routines.ToArray())
                if (!c.done && c.stepped < frame && Ready(c))
                    Step(c);
            routines.RemoveAll(c => c.done);
            Each("LateUpdate");
            Flush();
            if (level != null)
                Load();
            down = new HashSet<KeyCode>();
        }

        public static void Run(float seconds)
        {
            double end = now + seconds;
            while (now + 1e-6 < end)
                Frame();
        }

        public static void Post(Action action)
        {
            posted.Add(action);
        }

        public static void PressKey(KeyCode key)
        {
            pressed.Add(key);
        }

        public static void Pause(bool paused)
        {
            foreach (GameObject g in objects.ToArray())
                if (g.activeInHierarchy)
                    foreach (Component c in g.parts.ToArray())
                        if (c is MonoBehaviour)
                            Send(c, "OnApplicationPause", paused);
        }

        public static List<GameObject> Objects()
        {
            return new List<GameObject>(objects);
        }

        static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static void Each(string message)
        {
            foreach (GameObject g in objects.ToArray())
                foreach (Component c in g.parts.ToArray())
                {
                    MonoBehaviour m = c as MonoBehaviour;
                    if (m == null || m.destroyed || !m.on || !g.activeInHierarchy || m.started != (message != "Start"))
                        continue;
                    m.started = true;
                    Send(m, message);
                }
        }

        static void Load()
        {
            string name = level;
            level = null;
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.transform.up == null && !g.keep)
                    Kill(g);
            Application.loadedLevelName = name;
            if (!scenes.Contains(name))
                scenes.Add(name);
            if (SceneBuilder != null)
                Guard(() => SceneBuilder(name));
            foreach (GameObject g in objects.ToArray())
                if (g.transform.root.go.keep && g.activeInHierarchy)
                    foreach (Component c in g.parts.ToArray())
                        if (c is MonoBehaviour)
                            Send(c, "OnLevelWasLoaded", scenes.IndexOf(name));
            Flush();
        }

        internal static MethodInfo Method(Type type, string name)
        {
            MethodInfo m;
            if (methods.TryGetValue((type, name), out m))
                return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (x.Name == name && x.GetParameters().Length <= 1)
                        m = x;
            methods[(type, name)] = m;
            return m;
        }

        internal static void Send(Object target, string name, object arg = null)
        {
            MethodInfo m = Method(target.GetType(), name);
            if (m == null)
                return;
            try
            {
                object r = m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { arg });
                if (r is IEnumerator)
                    StartRoutine((MonoBehaviour)target, (IEnumerator)r, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Wake(MonoBehaviour m)
        {
            if (!m.awake)
            {
                m.awake = true;
                Send(m, "Awake");
            }
            if (m.on && !m.destroyed && m.go.activeInHierarchy)
                Send(m, "OnEnable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour && !b.destroyed && b.go.activeInHierarchy)
                Send(b, b.on ? "OnEnable" : "OnDisable");
        }

        internal static void ActiveChanged(GameObject g, bool was)
        {
            bool on = g.activeInHierarchy;
            if (was != on)
                Propagate(g, on);
        }

        static void Propagate(GameObject g, bool on)
        {
            foreach (Component c in g.parts.ToArray())
            {
                MonoBehaviour m = c as MonoBehaviour;
                if (m == null)
                    continue;
                if (on)
                    Wake(m);
                else
                {
                    if (m.on && m.awake)
                        Send(m, "OnDisable");
                    StopRoutines(m, r => true);
                }
            }
            foreach (Transform k in g.transform.kids.ToArray())
                if (k.go.self)
                    Propagate(k.go, on);
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (!owner.go.activeInHierarchy || owner.destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine, method = method };
            routines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopRoutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in routines)
                if (c.owner == (object)owner && which(c))
                    c.done = true;
        }

        static bool Ready(Coroutine c)
        {
            if (c.wait is WaitForSeconds)
                return now + 1e-6 >= c.until;
            if (c.wait is Coroutine)
                return ((Coroutine)c.wait).done;
            if (c.wait is WWW)
                return ((WWW)c.wait).isDone;
            return true;
        }

        static void Step(Coroutine c)
        {
            c.stepped = frame;
            try
            {
                if (!c.routine.MoveNext())
                    c.done = true;
                c.wait = c.routine.Current;
                if (c.wait is WaitForSeconds)
                    c.until = now + ((WaitForSeconds)c.wait).seconds;
            }
            catch (Exception e)
            {
                c.done = true;
                Debug.LogException(e);
            }
        }

        static void Flush()
        {
            while (toDestroy.Count > 0)
            {
                Object[] list = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object o in list)
                    Kill(o);
            }
        }

        static void Kill(Object o)
        {
            if (o.destroyed)
                return;
            GameObject g = o as GameObject;
            if (g == null)
            {
                Component c = (Component)o;
                KillPart(c, c.go.activeInHierarchy);
                c.go.parts.Remove(c);
                return;
            }
            foreach (Transform k in g.transform.kids.ToArray())
                Kill(k.go);
            bool active = g.activeInHierarchy;
            foreach (Component c in g.parts.ToArray())
                KillPart(c, active);
            if (g.transform.up != null)
                g.transform.up.kids.Remove(g.transform);
            objects.Remove(g);
            g.destroyed = true;
        }

        static void KillPart(Component c, bool active)
        {
            MonoBehaviour m = c as MonoBehaviour;
            if (m != null)
            {
                if (active && m.on && m.awake)
                    Send(m, "OnDisable");
                if (m.awake)
                    Send(m, "OnDestroy");
                StopRoutines(m, r => true);
                invokes.RemoveAll(p => p.owner == (object)m);
            }
            c.destroyed = true;
        }

        internal static Object Clone(Object original)
        {
            GameObject src = original as GameObject ?? ((Component)original).go;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = Dup(src, null, map);
            foreach (KeyValuePair<object, object> p in new List<KeyValuePair<object, object>>(map))
                if (p.Key is Component && !(p.Key is Transform))
                {
                    CopyFields(p.Key, p.Value, map);
                    if (p.Key is Behaviour)
                        ((Behaviour)p.Value).on = ((Behaviour)p.Key).on;
                }
            root.name = src.name + "(Clone)";
            root.SetActive(src.self);
            return (Object)map[original];
        }

        static GameObject Dup(GameObject s, Transform parent, Dictionary<object, object> map)
        {
            GameObject g = new GameObject(s.name, s.transform.GetType());
            g.self = parent != null && s.self;
            Transform t = g.transform;
            map[s] = g;
            map[s.transform] = t;
            t.localPosition = s.transform.localPosition;
            t.localRotation = s.transform.localRotation;
            t.localScale = s.transform.localScale;
            if (parent != null)
            {
                t.up = parent;
                parent.kids.Add(t);
            }
            foreach (Component c in s.parts)
                if (!(c is Transform))
                {
                    Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.go = g;
                    g.parts.Add(n);
                    map[c] = n;
                }
            foreach (Transform k in s.transform.kids)
                Dup(k.go, t, map);
            return g;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && Serial(f.FieldType))
                        f.SetValue(to, Copy(f.GetValue(from), map));
        }

        static bool Serial(Type t)
        {
            if (t.IsArray)
                return Serial(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Serial(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsClass && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            object r;
            if (v == null || v is string || v.GetType().IsValueType)
                return v;
            if (map.TryGetValue(v, out r) || v is Object)
                return r ?? v;
            Type t = v.GetType();
            if (t.IsArray)
            {
                Array a = (Array)v, b = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    b.SetValue(Copy(a.GetValue(i), map), i);
                return b;
            }
            if (v is IList)
            {
                IList b = (IList)Activator.CreateInstance(t);
                foreach (object o in (IList)v)
                    b.Add(Copy(o, map));
                return b;
            }
            r = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            map[v] = r;
            CopyFields(v, r, map);
            return r;
        }
    }
}
