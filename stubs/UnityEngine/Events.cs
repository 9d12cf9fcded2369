// Stand-in for UnityEngine.Events: UnityAction and UnityEvent with zero, one or two arguments.
// Only runtime listeners exist; a copy made by Instantiate starts with none.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase<TAction> where TAction : class
    {
        [NonSerialized]
        readonly List<TAction> m_Calls = new List<TAction>();

        public void AddListener(TAction call) { m_Calls.Add(call); }
        /// <summary>
        /// List.Remove drops only the first matching listener, while Unity's RemoveListener drops
        /// every registration of the same call.
        /// </summary>
        public void RemoveListener(TAction call) { m_Calls.Remove(call); }
        protected TAction[] Calls { get { return m_Calls.ToArray(); } }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (UnityAction call in Calls) call(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Calls) call(arg0); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> call in Calls) call(arg0, arg1); }
    }
}
