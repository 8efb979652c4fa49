// Stand-in for Unity's MonoBehaviour, coroutines and yield instructions: the script lifecycle called by name, as Unity does.
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, isOn, started;

        // Brings Awake/OnEnable/OnDisable in line with the object's active state and enabled flag.
        internal void Sync()
        {
            if (destroyed || dying || gameObject.dying) return;
            if (gameObject.activeInHierarchy && !awoken) { awoken = true; Call("Awake"); }
            bool on = m_Enabled && gameObject.activeInHierarchy && !destroyed && !dying;
            if (on != isOn) { isOn = on; Call(on ? "OnEnable" : "OnDisable"); }
            if (!gameObject.activeInHierarchy) Runtime.StopCoroutines(this, c => true);
        }

        internal object Call(string method, object arg = null, int args = 0)
        {
            var m = Runtime.Method(GetType(), method, args);
            return m == null ? null : Runtime.Invoke(this, m, arg);
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine); }
        public void StopCoroutine(IEnumerator routine) { Runtime.StopCoroutines(this, c => c.routine == routine); }
        public void StopCoroutine(Coroutine routine) { Runtime.StopCoroutines(this, c => c == routine); }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int frame;
        internal long stamp;
        internal double until;
        internal bool done, finished;
    }
}
