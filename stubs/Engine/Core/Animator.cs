// Stand-in for UnityEngine.Animator (Mecanim): keeps parameters and the state it was told to play; the state's
// normalized time advances with game time (one second per state unless the controller has a clip of that name).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public struct AnimatorStateInfo
    {
        internal int m_Name, m_Full;
        internal float m_Time, m_Length, m_Speed;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_Full || h == m_Name; }
        public int fullPathHash => m_Full;
        public int shortNameHash => m_Name;
        public float normalizedTime => m_Time;
        public float length => m_Length;
        public float speed => m_Speed;
        /// <summary>
        /// Always false here, while Unity reports whether the state's motion loops.
        /// </summary>
        public bool loop => false;
    }

    public class Animator : Behaviour
    {
        static readonly uint[] s_Crc = MakeCrc();
        static uint[] MakeCrc() { var t = new uint[256]; for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; } return t; }
        /// <summary>Unity's hash of state and parameter names (CRC32 of the UTF-8 text).</summary>
        public static int StringToHash(string name)
        {
            uint c = 0xFFFFFFFFu;
            foreach (var b in Encoding.UTF8.GetBytes(name ?? "")) c = s_Crc[(c ^ b) & 0xFF] ^ (c >> 8);
            return (int)(c ^ 0xFFFFFFFFu);
        }

        sealed class LayerState { public string name; public int hash; public float start, offset; }
        sealed class Trigger { public bool set; }
        Dictionary<int, object> m_Params = new Dictionary<int, object>();
        Dictionary<int, LayerState> m_Layers = new Dictionary<int, LayerState>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public float speed { get; set; } = 1f;
        public bool isInitialized => runtimeAnimatorController != null;
        public int layerCount => m_Layers.Count == 0 ? 1 : m_Layers.Keys.Max() + 1;

        T Get<T>(int id, T def) => m_Params.TryGetValue(id, out var v) && v is T t ? t : def;
        public float GetFloat(string name) => Get(StringToHash(name), 0f);
        public void SetFloat(string name, float value) => m_Params[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Params[id] = value;
        public bool GetBool(string name) => Get(StringToHash(name), false);
        public void SetBool(string name, bool value) => m_Params[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_Params[id] = value;
        public int GetInteger(string name) => Get(StringToHash(name), 0);
        public void SetInteger(string name, int value) => m_Params[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => m_Params[id] = value;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => m_Params[id] = new Trigger { set = true };
        public void ResetTrigger(string name) { if (m_Params.TryGetValue(StringToHash(name), out var v) && v is Trigger t) t.set = false; }
        /// <summary>Stand-in only: whether a trigger is set (not reset).</summary>
        public bool IsTriggerSet(string name) => m_Params.TryGetValue(StringToHash(name), out var v) && v is Trigger t && t.set;
        /// <summary>Stand-in only: name of the state last played on the layer (null if none, or if played by hash).</summary>
        public string GetCurrentStateName(int layerIndex = 0) => Layer(layerIndex).name;

        float ClipLength(string state)
        {
            var c = runtimeAnimatorController?.animationClips?.FirstOrDefault(x => x != null && x.name == state);
            return c != null && c.length > 0 ? c.length : 1f;
        }
        LayerState Layer(int layer) { if (layer < 0) layer = 0; if (!m_Layers.TryGetValue(layer, out var s)) m_Layers[layer] = s = new LayerState { start = Time.time }; return s; }
        void Enter(LayerState s, string name, int hash, float normalizedTime)
        {
            bool restart = s.hash != hash || !float.IsNegativeInfinity(normalizedTime);
            s.name = name; s.hash = hash;
            if (restart) { s.start = Time.time; s.offset = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime; }
        }
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int dot = stateName.LastIndexOf('.');
            Enter(Layer(layer), dot >= 0 ? stateName.Substring(dot + 1) : stateName, StringToHash(dot >= 0 ? stateName.Substring(dot + 1) : stateName), normalizedTime);
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Enter(Layer(layer), null, stateNameHash, normalizedTime);
        /// <summary>
        /// The transition duration is ignored and the state switches at once, so IsInTransition
        /// never turns true; Unity blends over the given duration.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) => Play(stateName, layer, normalizedTimeOffset);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) => Play(stateHashName, layer, normalizedTimeOffset);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1) => Play(stateName, layer);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var s = Layer(layerIndex);
            float len = s.name != null ? ClipLength(s.name) : 1f;
            return new AnimatorStateInfo { m_Name = s.hash, m_Full = s.hash, m_Time = s.offset + (Time.time - s.start) * speed / len, m_Length = len, m_Speed = speed };
        }
        /// <summary>
        /// Always the default value here, since no transition ever runs; in Unity it describes the
        /// destination state during a transition.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;
        /// <summary>
        /// Any state id counts as present here; Unity returns false for a hash that no state on the
        /// layer has.
        /// </summary>
        public bool HasState(int layerIndex, int stateID) => true;
        public void Rebind() { m_Layers.Clear(); }
        public void Update(float deltaTime) { foreach (var s in m_Layers.Values) s.start -= deltaTime; }
        /// <summary>
        /// Playback mode is not kept: both calls do nothing here.
        /// </summary>
        public void StartPlayback() { }
        public void StopPlayback() { }
        internal override void OnCloned(Component original)
        {
            m_Params = m_Params.ToDictionary(kv => kv.Key, kv => kv.Value is Trigger t ? new Trigger { set = t.set } : kv.Value);
            m_Layers = new Dictionary<int, LayerState>();
        }
    }
}
