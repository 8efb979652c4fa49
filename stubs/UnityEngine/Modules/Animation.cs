// Stand-in for Unity's Animator: parameters and the last played state are kept (a state counts one-second clips), nothing animates.
// The animator controllers are assets that don't exist here; in their place a bool or trigger parameter turned on enters the
// base-layer state of the same name when the game names one, or the state a scene gave with Host.AnimatorTransition.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_Name, m_Short;
        internal float m_Time;

        public int nameHash { get { return m_Name; } }
        public float normalizedTime { get { return m_Time; } }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
        int m_State, m_Short;
        float m_StateStart;

        public float speed = 1f;

        // Unity's hash of a name: CRC-32 of its UTF-8 bytes.
        public static int StringToHash(string name) { int h = Hash(name); names[h] = name; return h; }
        static int Hash(string name) { byte[] b = Encoding.UTF8.GetBytes(name ?? ""); return (int)Png.Crc(b, 0, b.Length); }

        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        internal readonly Dictionary<(int, bool), string> transitions = new Dictionary<(int, bool), string>();

        void Set(int id, object value)
        {
            object old;
            m_Params.TryGetValue(id, out old);
            m_Params[id] = value;
            string state, name;
            if (!(value is bool) || Equals(old, value)) return;
            if (transitions.TryGetValue((id, (bool)value), out state)) Play(state);
            else if ((bool)value && names.TryGetValue(id, out name) && names.ContainsKey(Hash("Base Layer." + name))) Play(name);
        }

        public void SetBool(int id, bool value) { Set(id, value); }
        public void SetFloat(int id, float value) { m_Params[id] = value; }
        public void SetInteger(int id, int value) { m_Params[id] = value; }
        public void SetTrigger(int id) { m_Params.Remove(id); Set(id, true); }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            string full = stateName.Contains(".") ? stateName : "Base Layer." + stateName;
            Enter(StringToHash(full), StringToHash(full.Substring(full.LastIndexOf('.') + 1)), normalizedTime);
        }

        void Enter(int full, int shortHash, float normalizedTime)
        {
            m_State = full;
            m_Short = shortHash;
            m_StateStart = Time.time - (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime / Mathf.Max(speed, 1e-6f));
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_Name = m_State, m_Short = m_Short, m_Time = m_State == 0 ? 0f : (Time.time - m_StateStart) * speed };
        }
    }
}
