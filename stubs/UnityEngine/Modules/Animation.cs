// Stand-in for Unity's Animator and legacy Animation: parameters and the last played state are kept (a state counts one-second clips), nothing animates.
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
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_Name || h == m_Short; }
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

        T Get<T>(int id) { object v; return m_Params.TryGetValue(id, out v) && v is T ? (T)v : default(T); }

        public void SetBool(string name, bool value) { Set(StringToHash(name), value); }
        public void SetBool(int id, bool value) { Set(id, value); }
        public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
        public bool GetBool(int id) { return Get<bool>(id); }
        public void SetFloat(string name, float value) { m_Params[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { m_Params[id] = value; }
        public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
        public float GetFloat(int id) { return Get<float>(id); }
        public void SetInteger(string name, int value) { m_Params[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { m_Params[id] = value; }
        public int GetInteger(string name) { return Get<int>(StringToHash(name)); }
        public int GetInteger(int id) { return Get<int>(id); }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { m_Params.Remove(id); Set(id, true); }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            string full = stateName.Contains(".") ? stateName : "Base Layer." + stateName;
            Enter(StringToHash(full), StringToHash(full.Substring(full.LastIndexOf('.') + 1)), normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { Enter(stateNameHash, stateNameHash, normalizedTime); }
        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateName, layer, normalizedTime); }
        public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateNameHash, layer, normalizedTime); }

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

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode;
    }

    public class AnimationState
    {
        internal float start = float.NegativeInfinity;
        internal bool playing;

        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float speed = 1f, weight = 1f;
        public bool enabled;
        public WrapMode wrapMode;
        public float length { get { return clip.length; } }
        public float time { get { return playing ? (Time.time - start) * speed : 0f; } set { start = Time.time - value / Mathf.Max(speed, 1e-6f); } }
        public float normalizedTime { get { return time / length; } set { time = value * length; } }
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;

        public AnimationState this[string name] { get { AnimationState s; return m_States.TryGetValue(name, out s) ? s : null; } }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_States[newName] = new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrapMode };
            if (this.clip == null) this.clip = clip;
        }

        bool Ends(AnimationState s) { return s.wrapMode == WrapMode.Once || s.wrapMode == WrapMode.Default; }

        public bool isPlaying
        {
            get
            {
                foreach (var s in m_States.Values)
                    if (IsPlaying(s.name)) return true;
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            if (s == null || !s.playing) return false;
            if (Ends(s) && s.time >= s.length) s.playing = s.enabled = false;
            return s.playing;
        }

        public bool Play() { return clip != null && Play(clip.name); }

        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null) return false;
            foreach (var o in m_States.Values) o.playing = o.enabled = false;
            s.playing = s.enabled = true;
            s.time = 0f;
            return true;
        }

        public void CrossFade(string animation, float fadeLength = 0.3f) { Play(animation); }

        public void Stop() { foreach (var s in m_States.Values) s.playing = s.enabled = false; }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) s.playing = s.enabled = false; }
    }
}
