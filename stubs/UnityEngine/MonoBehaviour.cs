// Stand-in for Unity's engine: MonoBehaviour with coroutines, Invoke and print.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return UnityHost.StartRoutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = UnityHost.Method(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
            return UnityHost.StartRoutine(this, (IEnumerator)r, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            UnityHost.StopRoutines(this, c => c.method == methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            UnityHost.StopRoutines(this, c => c.routine == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            UnityHost.StopRoutines(this, c => c == routine);
        }

        public void StopAllCoroutines()
        {
            UnityHost.StopRoutines(this, c => true);
        }

        public void Invoke(string methodName, float time)
        {
            UnityHost.invokes.Add(new UnityHost.Pending { owner = this, method = methodName, at = UnityHost.now + time });
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
