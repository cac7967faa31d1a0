// Stand-in for UnityEngine.Events: events with persistent listeners (from the prefab files,
// copied by Instantiate) and runtime listeners (AddListener, not copied), as in Unity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal string m_Argument;
        public PersistentCall() { }
        internal PersistentCall(Object target, string method, string argument) { m_Target = target; m_MethodName = method; m_Argument = argument; }

        internal void Invoke(object[] eventArgs)
        {
            if (!m_Target) return;
            var m = m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(mi => mi.Name == m_MethodName && mi.GetParameters().Length <= 1)
                .OrderByDescending(mi => mi.GetParameters().Length == (m_Argument != null ? 1 : eventArgs.Length)).FirstOrDefault();
            if (m == null) { Debug.LogError("Missing method " + m_MethodName + " on " + m_Target.GetType().Name); return; }
            object[] args = null;
            var ps = m.GetParameters();
            if (ps.Length == 1)
            {
                var pt = ps[0].ParameterType;
                args = new[] { m_Argument != null ? (pt.IsEnum ? Enum.Parse(pt, m_Argument) : Convert.ChangeType(m_Argument, pt, CultureInfo.InvariantCulture)) : eventArgs.FirstOrDefault() };
            }
            try { m.Invoke(m_Target, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        internal void AddPersistent(PersistentCall call) { m_PersistentCalls.Add(call); }
        protected void InvokePersistent(params object[] args) { foreach (var c in m_PersistentCalls.ToList()) c.Invoke(args); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        /// <summary>
        /// Only the first matching entry is removed here, whereas Unity's RemoveListener removes
        /// every runtime listener with the same target and method.
        /// </summary>
        public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }
        public void Invoke()
        {
            InvokePersistent();
            foreach (var c in m_Calls.ToList()) c();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Calls.Remove(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (var c in m_Calls.ToList()) c(arg0);
        }
    }
}
