// Stand-in for the Unity player loop: the scene's objects, lifecycle messages, coroutines, frames at
// 30 per simulated second, deferred Destroy and Instantiate's copy of a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public static class Host
    {
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<Behaviour> s_pendingStart = new List<Behaviour>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<Object> s_pendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        private static bool s_inEndOfFrame;
        private static readonly Dictionary<string, List<Behaviour>> s_behaviours = new Dictionary<string, List<Behaviour>>();
        internal static bool s_dirty = true;

        public static bool QuitRequested { get; internal set; }

        public static List<GameObject> Roots => s_objects.Where(o => o.transform.parent == null).ToList();

        public static void Reset()
        {
            foreach (GameObject go in Roots)
                Invoke(() => DestroyNow(go));
            s_objects.Clear();
            s_pendingStart.Clear();
            s_coroutines.Clear();
            s_pendingDestroy.Clear();
            Time.Reset();
            Application.Reset();
            PlayerPrefs.ResetCache();
            Input.Reset();
            Cursor.Reset();
            QuitRequested = false;
        }

        public static void Play()
        {
            Application.isPlaying = true;
            foreach (GameObject root in Roots)
                if (root.activeInHierarchy)
                    Activate(root);
        }

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / Time.deltaTime));
            for (int i = 0; i < frames && !QuitRequested; i++)
                Frame();
        }

        /// <summary>
        /// Unlike Unity's player loop, a frame here never sends FixedUpdate, OnGUI or any rendering
        /// message. It runs pending Starts, then Update, then coroutines, then LateUpdate, then
        /// end-of-frame coroutines, then queued destroys.
        /// </summary>
        public static void Frame()
        {
            Time.Advance();
            RunPendingStarts();
            foreach (Behaviour b in Behaviours("Update"))
                if (b.isActiveAndEnabled && b._started)
                    Send(b, "Update");
            ResumeCoroutines(false);
            foreach (Behaviour b in Behaviours("LateUpdate"))
                if (b.isActiveAndEnabled && b._started)
                    Send(b, "LateUpdate");
            s_inEndOfFrame = true;
            ResumeCoroutines(true);
            s_inEndOfFrame = false;
            foreach (Object o in s_pendingDestroy.ToArray())
                Invoke(() => DestroyNow(o));
            s_pendingDestroy.Clear();
        }

        public static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null)
                    e = e.InnerException;
                Debug.LogException(e);
            }
        }

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
            s_dirty = true;
        }

        internal static int RootIndex(GameObject go) => Roots.IndexOf(go);

        internal static IEnumerable<GameObject> Ordered()
        {
            var result = new List<GameObject>();
            foreach (GameObject root in Roots)
                Walk(root.transform, result);
            return result;
        }

        private static void Walk(Transform t, List<GameObject> result)
        {
            result.Add(t.gameObject);
            foreach (Transform child in t._children.ToArray())
                Walk(child, result);
        }

        private static List<Behaviour> Behaviours(string message)
        {
            if (s_dirty)
            {
                s_behaviours.Clear();
                s_dirty = false;
            }
            if (!s_behaviours.TryGetValue(message, out List<Behaviour> found))
                s_behaviours[message] = found = Ordered().SelectMany(g => g._components).OfType<Behaviour>().Where(b => FindMethod(b.GetType(), message) != null).ToList();
            return found;
        }

        /// <summary>
        /// Results come in hierarchy order, roots first and each parent before its children.
        /// Unity's find calls promise no order.
        /// </summary>
        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (GameObject go in Ordered())
            {
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go._components.ToArray())
                    if (!c._destroyed && type.IsInstanceOfType(c))
                        yield return c;
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount = 0)
        {
            string key = parameterCount == 0 ? name : name + "/" + parameterCount;
            if (s_methods.TryGetValue((type, key), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
                if (found != null)
                    break;
            }
            s_methods[(type, key)] = found;
            return found;
        }

        internal static void Send(Component c, string message)
        {
            MethodInfo m = FindMethod(c.GetType(), message);
            if (m != null)
                Invoke(() => m.Invoke(c, null));
        }

        internal static void Activate(GameObject go)
        {
            if (!Application.isPlaying)
                return;
            foreach (GameObject g in Subtree(go))
            {
                if (!g.activeInHierarchy)
                    continue;
                foreach (Component c in g._components.ToArray())
                {
                    if (!(c is Behaviour b) || b._destroyed || !g.activeInHierarchy)
                        continue;
                    if (!b._awoken)
                    {
                        b._awoken = true;
                        Send(b, "Awake");
                    }
                    if (b._enabled && g.activeInHierarchy && !b._destroyed)
                        EnableBehaviour(b);
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            if (!Application.isPlaying)
                return;
            foreach (GameObject g in Subtree(go))
                foreach (Component c in g._components.ToArray())
                    if (c is Behaviour b)
                    {
                        if (b is MonoBehaviour mb)
                            StopCoroutines(mb);
                        if (b._onEnableCalled)
                            DisableBehaviour(b);
                    }
        }

        internal static void EnableBehaviour(Behaviour b)
        {
            if (!b._awoken)
            {
                b._awoken = true;
                Send(b, "Awake");
            }
            b._onEnableCalled = true;
            Send(b, "OnEnable");
            if (!b._started && !s_pendingStart.Contains(b))
                s_pendingStart.Add(b);
        }

        internal static void DisableBehaviour(Behaviour b)
        {
            b._onEnableCalled = false;
            Send(b, "OnDisable");
        }

        internal static void ComponentAdded(Component c)
        {
            s_dirty = true;
            if (Application.isPlaying && c is Behaviour b && c.gameObject.activeInHierarchy)
            {
                b._awoken = true;
                Send(b, "Awake");
                if (b._enabled && !b._destroyed && c.gameObject.activeInHierarchy)
                    EnableBehaviour(b);
            }
        }

        private static void RunPendingStarts()
        {
            while (s_pendingStart.Count > 0)
            {
                Behaviour b = s_pendingStart[0];
                s_pendingStart.RemoveAt(0);
                if (b._destroyed || b._started)
                    continue;
                if (!b.isActiveAndEnabled)
                    continue;
                b._started = true;
                // Start is invoked as a plain method and any return value is dropped. So an
                // IEnumerator Start does not run as a coroutine here, unlike Unity, which starts
                // it as one.
                Send(b, "Start");
            }
        }

        private static List<GameObject> Subtree(GameObject go)
        {
            var result = new List<GameObject>();
            Walk(go.transform, result);
            return result;
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!s_pendingDestroy.Contains(obj))
                s_pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            s_dirty = true;
            if (obj == null)
                return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                    Deactivate(go);
                foreach (GameObject g in Enumerable.Reverse(Subtree(go)))
                {
                    foreach (Component c in g._components.ToArray())
                        DestroyComponent(c, false);
                    g._destroyed = true;
                    s_objects.Remove(g);
                }
                go.transform._parent?._children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c, true);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        private static void DestroyComponent(Component c, bool single)
        {
            if (c._destroyed)
                return;
            if (c is Behaviour b)
            {
                if (single && b._onEnableCalled)
                    DisableBehaviour(b);
                if (b is MonoBehaviour mb)
                    StopCoroutines(mb);
                if (b._awoken)
                    Send(b, "OnDestroy");
            }
            c._destroyed = true;
            if (single)
                c.gameObject._components.Remove(c);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { _owner = owner };
            co._stack.Push(routine);
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_coroutines)
                if (co._owner == owner && co._stack.Contains(routine))
                    co._stopped = true;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_coroutines)
                if (ReferenceEquals(co._owner, owner))
                    co._stopped = true;
        }

        private static void Step(Coroutine co)
        {
            co._wait = null;
            while (!co._stopped)
            {
                IEnumerator top = co._stack.Peek();
                bool moved = false;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co._stopped = true;
                    break;
                }
                if (!moved)
                {
                    co._stack.Pop();
                    if (co._stack.Count == 0)
                    {
                        co._done = true;
                        break;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    co._stack.Push(nested);
                    continue;
                }
                co._wait = current;
                if (current is WaitForSeconds w)
                    co._resumeTime = Time.time + w._seconds;
                else if (current is WaitForEndOfFrame && s_inEndOfFrame)
                    co._wait = new EndOfNextFrame();
                break;
            }
            if (co._stopped || co._done)
                s_coroutines.Remove(co);
        }

        private sealed class EndOfNextFrame
        {
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co._stopped || co._done)
                {
                    s_coroutines.Remove(co);
                    continue;
                }
                object wait = co._wait;
                if (endOfFrame != (wait is WaitForEndOfFrame))
                {
                    if (wait is EndOfNextFrame)
                        co._wait = new WaitForEndOfFrame();
                    continue;
                }
                bool ready;
                if (wait is WaitForSeconds)
                    ready = Time.time >= co._resumeTime - 1e-4f;
                else if (wait is CustomYieldInstruction custom)
                    ready = !custom.keepWaiting;
                else if (wait is Coroutine other)
                    ready = other._done || other._stopped;
                else
                    ready = true;
                if (ready)
                    Step(co);
            }
        }

        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original is Component comp ? comp.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>(new ReferenceComparer());
            GameObject copy = CloneObject(source, map);
            var pending = new List<(Component, Component)>();
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from && !(from is Transform))
                    pending.Add((from, (Component)pair.Value));
            foreach (var (from, to) in pending)
                CopyFields(from, to, map);
            copy.name = source.name + "(Clone)";
            bool active = copy._activeSelf;
            copy._activeSelf = false;
            copy.transform.SetParent(parent, false);
            copy._activeSelf = active;
            if (copy.activeInHierarchy)
                Activate(copy);
            return (Object)map[original];
        }

        private static GameObject CloneObject(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name);
            copy._activeSelf = source._activeSelf;
            map[source] = copy;
            copy.transform.CopyFrom(source.transform);
            map[source.transform] = copy.transform;
            foreach (Component c in source._components)
            {
                if (c is Transform || c._destroyed)
                    continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc._gameObject = copy;
                if (c is Behaviour b)
                    ((Behaviour)cc)._enabled = b._enabled;
                copy._components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform._children)
            {
                GameObject childCopy = CloneObject(child.gameObject, map);
                childCopy.transform._parent = copy.transform;
                copy.transform._children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            bool stub = from.GetType().Assembly == typeof(Host).Assembly;
            for (Type t = from.GetType(); t != null && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        continue;
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (!stub && (!serialized || f.IsNotSerialized || !Serializable(f.FieldType)))
                        continue;
                    f.SetValue(to, CloneValue(f.GetValue(from), map, stub));
                }
            }
        }

        private static bool Serializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || type.IsValueType)
                return true;
            if (type.IsArray)
                return type.GetArrayRank() == 1 && Serializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Serializable(type.GetGenericArguments()[0]);
            return type.IsSerializable && !type.IsGenericTypeDefinition && !typeof(IDictionary).IsAssignableFrom(type);
        }

        private static object CloneValue(object value, Dictionary<object, object> map, bool stub)
        {
            if (value == null || value is string || value.GetType().IsValueType)
                return value;
            if (value is Object o)
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (value is Delegate)
                return null;
            // For a plain serializable object, Unity's serializer writes a separate copy for each
            // field that refers to it, and it turns a null field into a new instance. Here the map
            // gives one shared clone to every field that shared one instance in the original, and
            // a null field stays null.
            if (map.TryGetValue(value, out object done))
                return done;
            if (value is Array array)
            {
                if (array.Rank != 1)
                    return array.Clone();
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CloneValue(array.GetValue(i), map, stub), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                map[value] = copy;
                foreach (object item in list)
                    copy.Add(CloneValue(item, map, stub));
                return copy;
            }
            if (value is Type || value is MemberInfo)
                return value;
            object clone = FormatterServices.GetUninitializedObject(value.GetType());
            map[value] = clone;
            for (Type t = value.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(value);
                    if (v is Delegate || (v is IList && f.Name.Contains("Runtime")))
                        v = v is Delegate ? null : Activator.CreateInstance(v.GetType());
                    else
                        v = CloneValue(v, map, stub);
                    f.SetValue(clone, v);
                }
            return clone;
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
        }

        internal static void Rethrow(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            ExceptionDispatchInfo.Capture(e).Throw();
        }
    }
}
