// Stand-in for UnityEngine.Animator (Mecanim): keeps parameters and the state it was told to play; the state's
// normalized time advances with game time (one second per state unless the controller names a clip length).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2, BasedOnRenderers = 1 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum AnimatorRecorderMode { Offline, Playback, Record }
    public enum AvatarTarget { Root, Body, LeftFoot, RightFoot, LeftHand, RightHand }
    public enum HumanBodyBones { Hips = 0, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head, LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand, LastBone = 55 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; } = "";
        public int nameHash => Animator.StringToHash(name);
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Name, m_Path, m_Full, m_Tag;
        internal float m_Time, m_Length, m_Speed;
        internal bool m_Loop;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_Full || h == m_Name || h == m_Path; }
        public int fullPathHash => m_Full;
        public int nameHash => m_Path;
        public int shortNameHash => m_Name;
        public float normalizedTime => m_Time;
        public float length => m_Length;
        public float speed => m_Speed;
        public float speedMultiplier => 1f;
        public int tagHash => m_Tag;
        public bool IsTag(string tag) => Animator.StringToHash(tag) == m_Tag;
        public bool loop => m_Loop;
    }
    public struct AnimatorTransitionInfo
    {
        public bool IsName(string name) => false;
        public bool IsUserName(string name) => false;
        public int fullPathHash => 0;
        public int nameHash => 0;
        public int userNameHash => 0;
        public float normalizedTime => 0f;
        public bool anyState => false;
        public float duration => 0f;
    }
    public struct AnimatorClipInfo { public AnimationClip clip { get; set; } public float weight { get; set; } }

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

        class LayerState { public string name; public int hash; public float start; public float offset; public float weight = 1f; }
        Dictionary<int, object> m_Params = new Dictionary<int, object>();
        Dictionary<int, string> m_ParamNames = new Dictionary<int, string>();
        Dictionary<int, LayerState> m_Layers = new Dictionary<int, LayerState>();
        RuntimeAnimatorController m_Controller;

        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set => m_Controller = value; }
        public Avatar avatar { get; set; }
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public float speed { get; set; } = 1f;
        public bool isInitialized => m_Controller != null;
        public bool hasBoundPlayables => false;
        public bool isHuman => false;
        public bool isOptimizable => false;
        public bool hasRootMotion => false;
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public bool logWarnings { get; set; } = true;
        public bool fireEvents { get; set; } = true;
        public bool stabilizeFeet { get; set; }
        public float playbackTime { get; set; }
        public float recorderStartTime { get; set; }
        public float recorderStopTime { get; set; }
        public AnimatorRecorderMode recorderMode => AnimatorRecorderMode.Offline;
        public int layerCount => Math.Max(1, m_Layers.Count == 0 ? 1 : m_Layers.Keys.Max() + 1);
        public int parameterCount => m_Params.Count;
        public Vector3 deltaPosition => Vector3.zero;
        public Quaternion deltaRotation => Quaternion.identity;
        public Vector3 velocity => Vector3.zero;
        public Vector3 rootPosition { get => transform.position; set => transform.position = value; }
        public Quaternion rootRotation { get => transform.rotation; set => transform.rotation = value; }
        public Vector3 bodyPosition { get => transform.position; set { } }
        public float humanScale => 1f;
        public float leftFeetBottomHeight => 0f;
        public float rightFeetBottomHeight => 0f;
        public AnimatorControllerParameter[] parameters => m_Params.Select(kv => new AnimatorControllerParameter
        {
            name = m_ParamNames.TryGetValue(kv.Key, out var n) ? n : kv.Key.ToString(),
            type = kv.Value is float ? AnimatorControllerParameterType.Float : kv.Value is int ? AnimatorControllerParameterType.Int : kv.Value is Trigger ? AnimatorControllerParameterType.Trigger : AnimatorControllerParameterType.Bool,
        }).ToArray();
        sealed class Trigger { public bool set; }

        void Remember(string name) { if (name != null) m_ParamNames[StringToHash(name)] = name; }
        T Get<T>(int id, T def) => m_Params.TryGetValue(id, out var v) && v is T t ? t : def;
        public float GetFloat(string name) => Get(StringToHash(name), 0f);
        public float GetFloat(int id) => Get(id, 0f);
        public void SetFloat(string name, float value) { Remember(name); m_Params[StringToHash(name)] = value; }
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public void SetFloat(int id, float value) => m_Params[id] = value;
        public void SetFloat(int id, float value, float dampTime, float deltaTime) => SetFloat(id, value);
        public bool GetBool(string name) => Get(StringToHash(name), false);
        public bool GetBool(int id) => Get(id, false);
        public void SetBool(string name, bool value) { Remember(name); m_Params[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) => m_Params[id] = value;
        public int GetInteger(string name) => Get(StringToHash(name), 0);
        public int GetInteger(int id) => Get(id, 0);
        public void SetInteger(string name, int value) { Remember(name); m_Params[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) => m_Params[id] = value;
        public void SetTrigger(string name) { Remember(name); SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) => m_Params[id] = new Trigger { set = true };
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) { if (m_Params.TryGetValue(id, out var v) && v is Trigger t) t.set = false; }
        /// <summary>Stand-in only: whether a trigger is set (not yet consumed or reset).</summary>
        public bool IsTriggerSet(string name) => m_Params.TryGetValue(StringToHash(name), out var v) && v is Trigger t && t.set;
        public bool IsParameterControlledByCurve(string name) => false;
        public bool IsParameterControlledByCurve(int id) => false;

        float ClipLength(string state)
        {
            var clips = m_Controller?.animationClips;
            var c = clips?.FirstOrDefault(x => x != null && x.name == state);
            return c != null && c.length > 0 ? c.length : 1f;
        }
        LayerState Layer(int layer) { if (layer < 0) layer = 0; if (!m_Layers.TryGetValue(layer, out var s)) m_Layers[layer] = s = new LayerState { start = Time.time }; return s; }
        /// <summary>Stand-in only: name of the state last played on the layer (null if none).</summary>
        public string GetCurrentStateName(int layerIndex = 0) => Layer(layerIndex).name;

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            var s = Layer(layer);
            bool same = s.name == stateName;
            s.name = StripLayer(stateName); s.hash = StringToHash(stateName);
            if (!same || !float.IsNegativeInfinity(normalizedTime)) { s.start = Time.time; s.offset = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime; }
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var s = Layer(layer);
            if (s.hash != stateNameHash || !float.IsNegativeInfinity(normalizedTime)) { s.start = Time.time; s.offset = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime; }
            s.hash = stateNameHash; s.name = null;
        }
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity) => Play(stateName, layer, float.IsNegativeInfinity(fixedTime) ? fixedTime : fixedTime / ClipLength(stateName));
        static string StripLayer(string n) { int i = n?.LastIndexOf('.') ?? -1; return i >= 0 ? n.Substring(i + 1) : n; }
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName, -1, float.NegativeInfinity);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => Play(stateName, layer, normalizedTimeOffset);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset, float normalizedTransitionTime) => Play(stateName, layer, normalizedTimeOffset);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) => Play(stateHashName, layer, normalizedTimeOffset);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Play(stateName, layer, float.NegativeInfinity);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var s = Layer(layerIndex);
            float len = s.name != null ? ClipLength(s.name) : 1f;
            return new AnimatorStateInfo
            {
                m_Name = s.name != null ? StringToHash(s.name) : s.hash, m_Path = s.hash, m_Full = s.hash,
                m_Time = s.offset + (Time.time - s.start) * speed / len, m_Length = len, m_Speed = speed,
            };
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var s = Layer(layerIndex);
            var c = m_Controller?.animationClips?.FirstOrDefault(x => x != null && x.name == s.name);
            return c != null ? new[] { new AnimatorClipInfo { clip = c, weight = 1f } } : new AnimatorClipInfo[0];
        }
        public int GetCurrentAnimatorClipInfoCount(int layerIndex) => GetCurrentAnimatorClipInfo(layerIndex).Length;
        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
        public bool HasState(int layerIndex, int stateID) => true;
        public string GetLayerName(int layerIndex) => layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex;
        public int GetLayerIndex(string layerName) => layerName == "Base Layer" ? 0 : -1;
        public float GetLayerWeight(int layerIndex) => layerIndex == 0 ? 1f : Layer(layerIndex).weight;
        public void SetLayerWeight(int layerIndex, float weight) => Layer(layerIndex).weight = weight;
        public AnimatorControllerParameter GetParameter(int index) => parameters[index];
        public void Rebind() { m_Layers.Clear(); }
        public void Update(float deltaTime) { foreach (var s in m_Layers.Values) s.start -= deltaTime; }
        public void StartPlayback() { }
        public void StopPlayback() { }
        public void StartRecording(int frameCount) { }
        public void StopRecording() { }
        public void WriteDefaultValues() { }
        public void ApplyBuiltinRootMotion() { }
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) => null;
        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime = 1f) { }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
        public void SetLookAtWeight(float weight) { }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        internal override void OnCloned(Component original)
        {
            m_Params = new Dictionary<int, object>(m_Params.Select(kv => new KeyValuePair<int, object>(kv.Key, kv.Value is Trigger t ? new Trigger { set = t.set } : kv.Value)));
            m_ParamNames = new Dictionary<int, string>(m_ParamNames);
            m_Layers = new Dictionary<int, LayerState>();
        }
    }
    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }
    public struct MatchTargetWeightMask { public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight) { this.positionXYZWeight = positionXYZWeight; this.rotationWeight = rotationWeight; } public Vector3 positionXYZWeight; public float rotationWeight; }
    public class Avatar : Object { public bool isValid => true; public bool isHuman => false; }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
