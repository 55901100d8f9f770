// Stand-in for UnityEngine.Events: runtime listeners and the persistent listeners a scene stores
// (a target object, a method found by name and an optional fixed argument).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        /// <summary>
        /// Unity's fixed arguments are limited to an Object, int, float, string or bool; this stub
        /// takes any value.
        /// </summary>
        public object argument;
        public bool hasArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        private List<PersistentCall> _persistentCalls = new List<PersistentCall>();

        public int GetPersistentEventCount() => _persistentCalls.Count;
        public Object GetPersistentTarget(int index) => _persistentCalls[index].target;
        public string GetPersistentMethodName(int index) => _persistentCalls[index].methodName;

        /// <summary>
        /// Unity adds persistent listeners through its editor tools; this stub lets them be added
        /// at run time.
        /// </summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            _persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            _persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = true });
        }

        public abstract void RemoveAllListeners();

        protected void InvokePersistent(object[] args)
        {
            // Unity also skips persistent calls whose call state is Off; having no call state,
            // this stub runs every call with a target.
            foreach (PersistentCall call in _persistentCalls.ToArray())
            {
                if (call.target == null)
                    continue;
                MethodInfo method = Find(call, args, out object[] callArgs);
                if (method == null)
                {
                    Debug.LogError("Missing method " + call.methodName + " on " + call.target);
                    continue;
                }
                try
                {
                    method.Invoke(call.target, callArgs);
                }
                catch (TargetInvocationException e)
                {
                    Host.Rethrow(e);
                }
            }
        }

        private static MethodInfo Find(PersistentCall call, object[] args, out object[] callArgs)
        {
            var methods = new List<MethodInfo>();
            for (Type t = call.target.GetType(); t != null; t = t.BaseType)
                methods.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == call.methodName));
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (call.hasArgument && ps.Length == 1 && (call.argument == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(call.argument)))
                {
                    callArgs = new[] { call.argument };
                    return m;
                }
                if (!call.hasArgument && ps.Length == args.Length && ps.Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(x => x))
                {
                    callArgs = args;
                    return m;
                }
            }
            foreach (MethodInfo m in methods)
            {
                if (!call.hasArgument && m.GetParameters().Length == 0)
                {
                    callArgs = new object[0];
                    return m;
                }
            }
            callArgs = null;
            return null;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private List<UnityAction> _runtimeListeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _runtimeListeners.Add(call);
        /// <summary>
        /// List.Remove drops only the first match, so a listener added twice still runs once; Unity
        /// removes every matching entry.
        /// </summary>
        public void RemoveListener(UnityAction call) => _runtimeListeners.Remove(call);
        public override void RemoveAllListeners() => _runtimeListeners.Clear();

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction a in _runtimeListeners.ToArray())
                a?.Invoke();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private List<UnityAction<T0>> _runtimeListeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _runtimeListeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _runtimeListeners.Remove(call);
        public override void RemoveAllListeners() => _runtimeListeners.Clear();

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> a in _runtimeListeners.ToArray())
                a?.Invoke(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        private List<UnityAction<T0, T1>> _runtimeListeners = new List<UnityAction<T0, T1>>();

        public void AddListener(UnityAction<T0, T1> call) => _runtimeListeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => _runtimeListeners.Remove(call);
        public override void RemoveAllListeners() => _runtimeListeners.Clear();

        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(new object[] { arg0, arg1 });
            foreach (UnityAction<T0, T1> a in _runtimeListeners.ToArray())
                a?.Invoke(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        private List<UnityAction<T0, T1, T2>> _runtimeListeners = new List<UnityAction<T0, T1, T2>>();

        public void AddListener(UnityAction<T0, T1, T2> call) => _runtimeListeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => _runtimeListeners.Remove(call);
        public override void RemoveAllListeners() => _runtimeListeners.Clear();

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            InvokePersistent(new object[] { arg0, arg1, arg2 });
            foreach (UnityAction<T0, T1, T2> a in _runtimeListeners.ToArray())
                a?.Invoke(arg0, arg1, arg2);
        }
    }
}
