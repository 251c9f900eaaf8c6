// Stand-in for the engine's UI callback lists (UnityEngine.Events), written from the scripts' calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// This holds only runtime listeners: unlike Unity, there are no Inspector-set persistent calls
    /// and no RemoveListener.
    /// </summary>
    public abstract class UnityEventBase<D> where D : Delegate
    {
        protected readonly List<D> calls = new List<D>();

        public void AddListener(D call) => calls.Add(call);
    }

    public class UnityEvent : UnityEventBase<Action>
    {
        public void Invoke()
        {
            foreach (Action call in calls.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase<Action<T0>>
    {
        public void Invoke(T0 arg0)
        {
            foreach (Action<T0> call in calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}
