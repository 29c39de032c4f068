// Stand-in for UnityEngine Animation, AnimationState, AnimationClip, AudioClip, RuntimeAnimatorController:
// nothing animates; what is played, its time and speed are kept and advance with the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Animation keeps one AnimationState per clip name and moves playing states forward lazily.
    /// Advance adds (Time.time elapsed since its last run) × speed to each playing state, and it
    /// runs only from isPlaying, IsPlaying and the Play paths, so time stands still between such
    /// calls; the first run only records the clock. A state whose wrap mode (or the component's,
    /// when Default) is not Loop, PingPong or ClampForever stops and rewinds once time reaches
    /// length. A clone gets fresh copies of the states and a reset clock.
    /// </summary>
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    public class Motion : Object { public bool isLooping => false; }

    public sealed class AnimationClip : Motion
    {
        public AnimationClip() { }
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 30f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
        public bool empty => false;
        public bool humanMotion => false;
        public Bounds localBounds { get; set; }
        /// <summary>
        /// Poses nothing, unlike Unity, where this puts the GameObject in the clip's pose at the
        /// given time.
        /// </summary>
        public void SampleAnimation(GameObject go, float time) { }
        public void EnsureQuaternionContinuity() { }
    }

    public sealed class AnimationState
    {
        internal Animation m_Owner;
        internal bool m_Playing;
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public bool enabled { get => m_Playing; set => m_Playing = value; }
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float time { get; set; }
        public float normalizedTime { get => length > 0 ? time / length : 0f; set => time = value * length; }
        public float speed { get; set; } = 1f;
        public float normalizedSpeed { get => length > 0 ? speed / length : 0f; set => speed = value * length; }
        public float length => clip != null ? clip.length : 0f;
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public void AddMixingTransform(Transform mix, bool recursive = true) { }
        public void RemoveMixingTransform(Transform mix) { }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> m_States = new List<AnimationState>();
        AnimationClip m_Clip;
        public AnimationClip clip { get => m_Clip; set { m_Clip = value; if (value != null && GetState(value.name) == null) AddClip(value, value.name); } }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        public AnimationCullingType cullingType { get; set; }
        public Bounds localBounds { get; set; }
        public int GetClipCount() => m_States.Count;
        AnimationState GetState(string name) => m_States.FirstOrDefault(s => s.name == name);
        public AnimationState this[string name] => GetState(name);
        public IEnumerator GetEnumerator() => m_States.ToArray().GetEnumerator();
        public bool isPlaying { get { Advance(); return m_States.Any(s => s.m_Playing); } }
        public bool IsPlaying(string name) { Advance(); var s = GetState(name); return s != null && s.m_Playing; }
        public void AddClip(AnimationClip clip, string newName)
        {
            var s = GetState(newName);
            if (s == null) { s = new AnimationState { m_Owner = this, name = newName }; m_States.Add(s); }
            s.clip = clip; s.wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
        }
        /// <summary>
        /// The frame range is ignored and the whole clip is added, unlike Unity, which adds only
        /// frames firstFrame to lastFrame as a new clip.
        /// </summary>
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame = false) => AddClip(clip, newName);
        public void RemoveClip(AnimationClip clip) => m_States.RemoveAll(s => s.clip == clip);
        public void RemoveClip(string clipName) => m_States.RemoveAll(s => s.name == clipName);
        public AnimationClip GetClip(string name) => GetState(name)?.clip;

        float m_LastTime = -1f;
        void Advance()
        {
            float now = Time.time;
            if (m_LastTime < 0f) { m_LastTime = now; return; }
            float dt = now - m_LastTime; m_LastTime = now;
            if (dt <= 0f) return;
            foreach (var s in m_States)
            {
                if (!s.m_Playing) continue;
                s.time += dt * s.speed;
                var wm = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
                if (wm != WrapMode.Loop && wm != WrapMode.PingPong && wm != WrapMode.ClampForever && s.time >= s.length) { s.m_Playing = false; s.time = 0f; }
            }
        }
        public bool Play() => Play(PlayMode.StopSameLayer);
        public bool Play(PlayMode mode) => m_Clip != null && Play(m_Clip.name, mode);
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
        public bool Play(string animation, PlayMode mode)
        {
            Advance();
            var s = GetState(animation);
            if (s == null) return false;
            foreach (var o in m_States) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.m_Playing = false; o.time = 0f; }
            s.m_Playing = true; s.time = 0f;
            return true;
        }
        /// <summary>
        /// Switches at once and ignores fadeLength, unlike Unity, which fades this state in and the
        /// others out over fadeLength seconds. Blend below likewise sets the weight at once.
        /// </summary>
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) => Play(animation, mode);
        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f) { var s = GetState(animation); if (s != null) { s.m_Playing = true; s.weight = targetWeight; } }
        /// <summary>
        /// Plays at once instead of waiting for the others to finish, and returns the named state
        /// itself, while Unity's PlayQueued makes and returns a new copy of the state.
        /// </summary>
        public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer) { Play(animation, mode); return GetState(animation); }
        public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer) => PlayQueued(animation, queue, mode);
        public void Stop() { foreach (var s in m_States) { s.m_Playing = false; s.time = 0f; } }
        public void Stop(string name) { var s = GetState(name); if (s != null) { s.m_Playing = false; s.time = 0f; } }
        public void Rewind() { foreach (var s in m_States) s.time = 0f; }
        public void Rewind(string name) { var s = GetState(name); if (s != null) s.time = 0f; }
        public void Sample() { }
        public void SyncLayer(int layer) { }
        internal override void OnCloned(Component original)
        {
            var src = ((Animation)original).m_States;
            var list = new List<AnimationState>();
            foreach (var s in src) list.Add(new AnimationState { m_Owner = this, name = s.name, clip = s.clip, wrapMode = s.wrapMode, speed = s.speed, layer = s.layer });
            m_States = list; m_LastTime = -1f;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }
    public enum AudioClipLoadType { DecompressOnLoad = 0, CompressedInMemory = 1, Streaming = 2 }
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

    public sealed class AudioClip : Object
    {
        float[] m_Data;
        public AudioClip() { }
        public float length { get; set; } = 1f;
        public int samples => (int)(length * frequency);
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public bool ambisonic => false;
        public bool preloadAudioData => true;
        public bool loadInBackground => false;
        public AudioClipLoadType loadType => AudioClipLoadType.DecompressOnLoad;
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;
        public bool GetData(float[] data, int offsetSamples) { if (m_Data != null) Array.Copy(m_Data, offsetSamples, data, 0, Math.Min(data.Length, Math.Max(0, m_Data.Length - offsetSamples))); return true; }
        public bool SetData(float[] data, int offsetSamples) { m_Data ??= new float[Math.Max(1, samples * channels)]; Array.Copy(data, 0, m_Data, offsetSamples, Math.Min(data.Length, Math.Max(0, m_Data.Length - offsetSamples))); return true; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback) => Create(name, lengthSamples, channels, frequency, stream);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback) => Create(name, lengthSamples, channels, frequency, stream);
        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static float dpi => 96f;
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static Rect[] cutouts => new Rect[0];
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };
        public static bool showCursor { get; set; } = true;
        public static bool lockCursor { get; set; }
        /// <summary>
        /// Width and height change at once here, whereas Unity applies a new resolution only when
        /// the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
        public static void SetResolution(int w, int h, bool fullscreen, int preferredRefreshRate) => SetResolution(w, h, fullscreen);
        public static void SetResolution(int w, int h, FullScreenMode mode, int preferredRefreshRate = 0) { SetResolution(w, h, mode != FullScreenMode.Windowed); fullScreenMode = mode; }
        internal static void ResetState() { width = 1280; height = 720; fullScreen = false; orientation = ScreenOrientation.LandscapeLeft; sleepTimeout = SleepTimeout.SystemSetting; }
    }
    public struct Resolution { public int width { get; set; } public int height { get; set; } public int refreshRate { get; set; } public override string ToString() => $"{width} x {height} @ {refreshRate}Hz"; }
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
}
