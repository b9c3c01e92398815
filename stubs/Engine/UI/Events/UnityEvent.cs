// Stand-in for Unity's UnityEngine.Events UnityEvent and UnityAction (plain, for running the game's scripts outside the engine).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Holds the listeners. Listeners set on a prefab (the inspector's persistent ones, which the host adds)
    /// are copied by Instantiate and point at the copies.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private List<Delegate> m_Calls = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null) m_Calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            if (call != null) m_Calls.RemoveAll(c => c.Equals(call));
        }

        /// <summary>A copy, so listeners added or removed while the event runs take effect next time.</summary>
        protected Delegate[] GetCalls() => m_Calls.ToArray();

        public void RemoveAllListeners() => m_Calls.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);

        public void RemoveListener(UnityAction call) => RemoveCall(call);

        public void Invoke()
        {
            foreach (var call in GetCalls()) ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);

        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);

        public void Invoke(T0 arg0)
        {
            foreach (var call in GetCalls()) ((UnityAction<T0>)call)(arg0);
        }
    }
}
