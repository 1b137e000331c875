// Stand-in for Unity's UnityEvent family: listeners added at run time, called in order by Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract partial class UnityEventBase
    {
        protected readonly List<Delegate> m_Calls = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null)
                m_Calls.Add(call);
        }

        /// <summary>
        /// Clears all listeners; Unity's clears only run-time ones, keeping persistent Inspector
        /// listeners, which this stub lacks.
        /// </summary>
        public void RemoveAllListeners() => m_Calls.Clear();
    }

    public partial class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void Invoke()
        {
            foreach (UnityAction a in m_Calls.ToArray())
                a();
        }
    }

    public partial class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in m_Calls.ToArray())
                a(arg0);
        }
    }
}
