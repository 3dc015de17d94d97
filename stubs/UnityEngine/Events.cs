// Stand-in for Unity's engine: UnityEngine.Events delegates and UnityEvent; the UnityEngine.UI namespace.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            calls.Add(call);
        }

        public void RemoveAllListeners()
        {
            calls.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction a in calls.ToArray())
                a();
        }
    }
}

namespace UnityEngine.UI
{
    // The scripts import this namespace but use none of its types.
    public static class Placeholder
    {
    }
}
