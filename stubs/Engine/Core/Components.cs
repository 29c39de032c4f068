// Stand-in for UnityEngine scene components: Camera, Light, Skybox, renderers (SkinnedMeshRenderer, SpriteRenderer,
// LineRenderer, TrailRenderer, TextMesh), audio (AudioSource, AudioListener), physics (colliders, Rigidbody,
// CharacterController, Physics, LayerMask), ParticleSystem. (UnityEngine.XR.XRSettings is in stubs/Engine/Assets.) Nothing is drawn, heard or simulated;
// their state is kept (playing flags run out with game time).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox = 0, Custom = 1 }
    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
    public enum LightShadowResolution { FromQualitySettings = -1, Low = 0, Medium = 1, High = 2, VeryHigh = 3 }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    // ---------------- Camera ----------------
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }
    public enum StereoTargetEyeMask { None = 0, Left = 1, Right = 2, Both = 3 }
    public enum OpaqueSortMode { Default = 0, FrontToBack = 1, NoDistanceSort = 2 }
    public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2, CustomAxis = 3 }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect { get => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); set => rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        public int scaledPixelWidth => pixelWidth;
        public int scaledPixelHeight => pixelHeight;
        float m_Aspect = -1f;
        public float aspect { get => m_Aspect > 0 ? m_Aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); set => m_Aspect = value; }
        public void ResetAspect() => m_Aspect = -1f;
        public RenderTexture targetTexture { get; set; }
        public int targetDisplay { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; } = true;
        public bool hdr { get => allowHDR; set => allowHDR = value; }
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public StereoTargetEyeMask stereoTargetEye { get; set; } = StereoTargetEyeMask.Both;
        public OpaqueSortMode opaqueSortMode { get; set; }
        public TransparencySortMode transparencySortMode { get; set; }
        public float[] layerCullDistances { get; set; } = new float[32];
        public bool layerCullSpherical { get; set; }
        public Matrix4x4 projectionMatrix { get; set; } = Matrix4x4.identity;
        public Matrix4x4 worldToCameraMatrix => transform.worldToLocalMatrix;
        public Matrix4x4 cameraToWorldMatrix => transform.localToWorldMatrix;
        public Vector3 velocity => Vector3.zero;

        public static Camera main => EngineLoop.FindObjects(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public static Camera current => main;
        public static Camera[] allCameras => EngineLoop.FindObjects(typeof(Camera), false).Cast<Camera>().Where(c => c.enabled).ToArray();
        public static int allCamerasCount => allCameras.Length;
        public static int GetAllCameras(Camera[] cameras) { var a = allCameras; Array.Copy(a, cameras, Math.Min(a.Length, cameras.Length)); return Math.Min(a.Length, cameras.Length); }

        public void Render() { }
        public void RenderWithShader(Shader shader, string replacementTag) { }
        public void SetReplacementShader(Shader shader, string replacementTag) { }
        public void ResetReplacementShader() { }
        public void ResetProjectionMatrix() { projectionMatrix = Matrix4x4.identity; }
        public void ResetWorldToCameraMatrix() { }
        public void CopyFrom(Camera other) { fieldOfView = other.fieldOfView; orthographic = other.orthographic; orthographicSize = other.orthographicSize; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; depth = other.depth; cullingMask = other.cullingMask; clearFlags = other.clearFlags; backgroundColor = other.backgroundColor; rect = other.rect; }

        // camera space: x right, y up, z forward (distance)
        Vector3 ToCam(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        Vector3 FromCam(Vector3 cam) => transform.position + transform.rotation * cam;
        float HalfH(float z) => orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var c = ToCam(position);
            float hh = HalfH(c.z), hw = hh * aspect;
            if (hh == 0f) return new Vector3(0.5f, 0.5f, c.z);
            return new Vector3(c.x / hw * 0.5f + 0.5f, c.y / hh * 0.5f + 0.5f, c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfH(position.z), hw = hh * aspect;
            return FromCam(new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z));
        }
        public Vector3 ViewportToScreenPoint(Vector3 p) { var r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { var r = pixelRect; return new Vector3(r.width != 0 ? (p.x - r.x) / r.width : 0, r.height != 0 ? (p.y - r.y) / r.height : 0, p.z); }
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
        public Ray ViewportPointToRay(Vector3 p)
        {
            if (orthographic) { var o = ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)); return new Ray(o, transform.forward); }
            var pt = ViewportToWorldPoint(new Vector3(p.x, p.y, 1f));
            return new Ray(transform.position, pt - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
    }

    // ---------------- Light / environment ----------------
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Rectangle = 3, Disc = 4 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum LightRenderMode { Auto = 0, ForcePixel = 1, ForceVertex = 2 }
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
    public enum LightmapsMode { NonDirectional = 0, CombinedDirectional = 1 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float bounceIntensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
        public float shadowBias { get; set; } = 0.05f;
        public LightRenderMode renderMode { get; set; }
        public int cullingMask { get; set; } = -1;
        public Texture cookie { get; set; }
        public float cookieSize { get; set; } = 10f;
        public Flare flare { get; set; }
        public float colorTemperature { get; set; } = 6570f;
    }
    public sealed class Flare : Object { }
    public class Skybox : Behaviour { public Material material { get; set; } }
    public class LensFlare : Behaviour { public float brightness { get; set; } = 1f; public Color color { get; set; } = Color.white; public Flare flare { get; set; } }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f);
        public static Color ambientSkyColor { get => ambientLight; set => ambientLight = value; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static float ambientIntensity { get; set; } = 1f;
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
        public static Light sun { get; set; }
        public static float reflectionIntensity { get; set; } = 1f;
        public static int reflectionBounces { get; set; } = 1;
        public static DefaultReflectionMode defaultReflectionMode { get; set; }
        public static Texture customReflection { get; set; }
        public static float haloStrength { get; set; }
        public static float flareStrength { get; set; } = 1f;
        public static Color subtractiveShadowColor { get; set; }
    }
    public sealed class LightmapData { public Texture2D lightmapColor { get; set; } public Texture2D lightmapDir { get; set; } public Texture2D shadowMask { get; set; } public Texture2D lightmapLight { get => lightmapColor; set => lightmapColor = value; } public Texture2D lightmapFar { get => lightmapColor; set => lightmapColor = value; } public Texture2D lightmapNear { get => lightmapDir; set => lightmapDir = value; } }
    public sealed class LightProbes : Object { public int count => 0; }
    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
        public static LightmapsMode lightmapsMode { get; set; } = LightmapsMode.NonDirectional;
        public static LightProbes lightProbes { get; set; }
    }

    // ---------------- Renderers ----------------
    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }
    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }
    public enum SpriteMaskInteraction { None = 0, VisibleInsideMask = 1, VisibleOutsideMask = 2 }
    public enum LineAlignment { View = 0, Local = 1, TransformZ = 1 }
    public enum LineTextureMode { Stretch = 0, Tile = 1, DistributePerSegment = 2, RepeatPerSegment = 3 }

    public class SkinnedMeshRenderer : Renderer
    {
        readonly Dictionary<int, float> m_Blend = new Dictionary<int, float>();
        public Mesh sharedMesh { get; set; } = new Mesh();
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public SkinQuality quality { get; set; }
        public bool updateWhenOffscreen { get; set; }
        public bool skinnedMotionVectors { get; set; }
        public void BakeMesh(Mesh mesh) { }
        public float GetBlendShapeWeight(int index) => m_Blend.TryGetValue(index, out var w) ? w : 0f;
        public void SetBlendShapeWeight(int index, float value) => m_Blend[index] = value;
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        public SpriteMaskInteraction maskInteraction { get; set; }
        public bool adaptiveModeThreshold { get; set; }
    }
    public class LineRenderer : Renderer
    {
        Vector3[] m_Pos = new Vector3[2];
        public int positionCount { get => m_Pos.Length; set => Array.Resize(ref m_Pos, Math.Max(0, value)); }
        public int numPositions { get => positionCount; set => positionCount = value; }
        public void SetVertexCount(int count) => positionCount = count;
        public void SetPosition(int index, Vector3 position) { if (index >= 0 && index < m_Pos.Length) m_Pos[index] = position; }
        public Vector3 GetPosition(int index) => m_Pos[index];
        public void SetPositions(Vector3[] positions) { m_Pos = (Vector3[])positions.Clone(); }
        public int GetPositions(Vector3[] positions) { Array.Copy(m_Pos, positions, Math.Min(m_Pos.Length, positions.Length)); return m_Pos.Length; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public AnimationCurve widthCurve { get; set; } = new AnimationCurve();
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public Gradient colorGradient { get; set; } = new Gradient();
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public int numCornerVertices { get; set; }
        public int numCapVertices { get; set; }
        public LineAlignment alignment { get; set; }
        public LineTextureMode textureMode { get; set; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        internal override void OnCloned(Component original) { base.OnCloned(original); m_Pos = (Vector3[])m_Pos.Clone(); }
    }
    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public Gradient colorGradient { get; set; } = new Gradient();
        public bool autodestruct { get; set; }
        public bool emitting { get; set; } = true;
        public float minVertexDistance { get; set; } = 0.1f;
        public int positionCount => 0;
        public void Clear() { }
    }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "Hello World";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float offsetZ { get; set; }
        public TextAlignment alignment { get; set; }
        public TextAnchor anchor { get; set; }
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
        public float tabSize { get; set; } = 4f;
        public bool richText { get; set; } = true;
        public Color color { get; set; } = Color.white;
    }

    [Serializable]
    public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color col, float time) { color = col; this.time = time; } }
    [Serializable]
    public struct GradientAlphaKey { public float alpha; public float time; public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; } }
    public enum GradientMode { Blend = 0, Fixed = 1 }
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
        public GradientMode mode { get; set; }
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }
        public Color Evaluate(float time)
        {
            Color c = Sample(colorKeys.Select(k => (k.time, (Vector4)k.color)).ToArray(), time);
            var a = Sample(alphaKeys.Select(k => (k.time, new Vector4(k.alpha, 0, 0, 0))).ToArray(), time);
            c.a = a.x; return c;
        }
        static Vector4 Sample((float t, Vector4 v)[] keys, float time)
        {
            if (keys.Length == 0) return Vector4.one;
            if (time <= keys[0].t) return keys[0].v;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].t) return Vector4.Lerp(keys[i - 1].v, keys[i].v, (time - keys[i - 1].t) / Math.Max(1e-6f, keys[i].t - keys[i - 1].t));
            return keys[keys.Length - 1].v;
        }
    }

    // ---------------- Audio ----------------
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
    public enum AudioVelocityUpdateMode { Auto = 0, Fixed = 1, Dynamic = 2 }
    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }

    public sealed class AudioSource : Behaviour
    {
        float m_StartTime = -1f, m_PausedAt = -1f, m_OneShotEnd = -1f;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public int priority { get; set; } = 128;
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public bool spatialize { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        float Elapsed => (m_PausedAt >= 0f ? m_PausedAt : Time.time) - m_StartTime;
        public bool isPlaying
        {
            get
            {
                if (m_OneShotEnd >= 0f && Time.time < m_OneShotEnd) return true;
                if (m_StartTime < 0f || m_PausedAt >= 0f) return false;
                if (!loop && clip != null && Elapsed * Math.Abs(pitch) >= clip.length) { m_StartTime = -1f; return false; }
                return clip != null;
            }
        }
        public bool isVirtual => false;
        public float time
        {
            get { if (m_StartTime < 0f || clip == null) return 0f; float t = Elapsed * Math.Abs(pitch); return loop && clip.length > 0 ? t % clip.length : Math.Min(t, clip.length); }
            set { if (m_StartTime >= 0f) m_StartTime = (m_PausedAt >= 0f ? m_PausedAt : Time.time) - value / Math.Max(0.0001f, Math.Abs(pitch)); }
        }
        public int timeSamples { get => clip != null ? (int)(time * clip.frequency) : 0; set { if (clip != null) time = (float)value / clip.frequency; } }
        public void Play() { if (clip == null) return; m_StartTime = Time.time; m_PausedAt = -1f; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) { if (clip == null) return; m_StartTime = Time.time + delay; m_PausedAt = -1f; }
        public void PlayScheduled(double time) => Play();
        public void SetScheduledStartTime(double time) { }
        public void SetScheduledEndTime(double time) { }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) m_OneShotEnd = Math.Max(m_OneShotEnd, Time.time + clip.length); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
        public void Stop() { m_StartTime = -1f; m_PausedAt = -1f; m_OneShotEnd = -1f; }
        public void Pause() { if (m_StartTime >= 0f && m_PausedAt < 0f) m_PausedAt = Time.time; }
        public void UnPause() { if (m_PausedAt >= 0f) { m_StartTime += Time.time - m_PausedAt; m_PausedAt = -1f; } }
        public void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }
        internal override void OnEngineEnable() { if (playOnAwake && enabled && clip != null) Play(); }
        internal override void OnEngineDisable() { Stop(); }
    }
    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public static void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
        public static void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }
    }
    public enum AudioSpeakerMode { Raw = 0, Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6, Prologic = 7 }
    public struct AudioConfiguration { public AudioSpeakerMode speakerMode; public int dspBufferSize; public int sampleRate; public int numRealVoices; public int numVirtualVoices; }
    public static class AudioSettings
    {
        public static double dspTime => Time.realtimeSinceStartupAsDouble;
        public static int outputSampleRate { get; set; } = 48000;
        public static AudioSpeakerMode speakerMode { get; set; } = AudioSpeakerMode.Stereo;
        public static AudioSpeakerMode driverCapabilities => AudioSpeakerMode.Stereo;
        static AudioConfiguration s_Config = new AudioConfiguration { speakerMode = AudioSpeakerMode.Stereo, dspBufferSize = 1024, sampleRate = 48000, numRealVoices = 32, numVirtualVoices = 512 };
        public static AudioConfiguration GetConfiguration() => s_Config;
        public static bool Reset(AudioConfiguration config) { s_Config = config; return true; }
        public static event AudioConfigurationChangeHandler OnAudioConfigurationChanged;
        public delegate void AudioConfigurationChangeHandler(bool deviceWasChanged);
    }

    // ---------------- Physics ----------------
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, CollidedSides = 1, Above = 2, CollidedAbove = 2, Below = 4, CollidedBelow = 4 }
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Vector3 barycentricCoordinate { get; set; }
        public int triangleIndex => -1;
        public Vector2 textureCoord => Vector2.zero;
        public Vector2 textureCoord2 => Vector2.zero;
        public Vector2 lightmapCoord => Vector2.zero;
        public Collider collider { get; set; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => collider != null ? collider.transform : null;
    }
    public struct ContactPoint { public Vector3 point { get; set; } public Vector3 normal { get; set; } public Collider thisCollider { get; set; } public Collider otherCollider { get; set; } public float separation { get; set; } }
    public class Collision
    {
        public Vector3 relativeVelocity { get; set; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
        public int contactCount => contacts.Length;
        public ContactPoint GetContact(int index) => contacts[index];
        public Vector3 impulse { get; set; }
    }
    public class ControllerColliderHit
    {
        public CharacterController controller { get; set; }
        public Collider collider { get; set; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Vector3 moveDirection { get; set; }
        public float moveLength { get; set; }
    }

    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get; set; }
        public float contactOffset { get; set; } = 0.01f;
        public PhysicMaterial material { get; set; }
        public PhysicMaterial sharedMaterial { get => material; set => material = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return false; }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
    }
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * radius * 2f);
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        public override Bounds bounds { get { var s = new Vector3(radius * 2f, radius * 2f, radius * 2f); s[direction] = Math.Max(height, radius * 2f); return new Bounds(transform.TransformPoint(center), s); } }
    }
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        public bool inflateMesh { get; set; }
    }
    public class TerrainCollider : Collider { }
    public class WheelCollider : Collider { public float radius { get; set; } = 0.5f; }

    /// <summary>No physics is simulated: Move translates the object and the controller always stands on ground.</summary>
    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float slopeLimit { get; set; } = 45f;
        public float stepOffset { get; set; } = 0.3f;
        public float skinWidth { get; set; } = 0.08f;
        public float minMoveDistance { get; set; } = 0.001f;
        public bool detectCollisions { get; set; } = true;
        public bool enableOverlapRecovery { get; set; } = true;
        public Vector3 velocity { get; private set; }
        public bool isGrounded => true;
        public CollisionFlags collisionFlags { get; private set; }
        public CollisionFlags Move(Vector3 motion)
        {
            if (motion.sqrMagnitude >= minMoveDistance * minMoveDistance) transform.position += motion;
            velocity = Time.deltaTime > 0 ? motion / Time.deltaTime : Vector3.zero;
            collisionFlags = CollisionFlags.None;
            return collisionFlags;
        }
        public bool SimpleMove(Vector3 speed) { Move(new Vector3(speed.x, 0f, speed.z) * Time.deltaTime); return true; }
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), new Vector3(radius * 2f, height, radius * 2f));
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
        public bool detectCollisions { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 centerOfMass { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;
        public float sleepThreshold { get; set; } = 0.005f;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { }
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force) { }
        public void Sleep() { }
        public void WakeUp() { }
        public bool IsSleeping() => false;
        public void ResetCenterOfMass() { centerOfMass = Vector3.zero; }
        public Vector3 GetPointVelocity(Vector3 worldPoint) => velocity;
        public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity) { hitInfo = default; return false; }
    }

    /// <summary>No colliders exist for queries: every cast finds nothing.</summary>
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesHitBackfaces { get; set; }
        public static bool autoSimulation { get; set; } = true;
        public static bool autoSyncTransforms { get; set; }
        public static float bounceThreshold { get; set; } = 2f;
        public static float defaultContactOffset { get; set; } = 0.01f;
        public static bool Raycast(Vector3 origin, Vector3 direction) => false;
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => false;
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { hitInfo = default; return false; }
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => false;
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { hitInfo = default; return false; }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => new RaycastHit[0];
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => new RaycastHit[0];
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => 0;
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => 0;
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => false;
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { hitInfo = default; return false; }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { hitInfo = default; return false; }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { hitInfo = default; return false; }
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => new RaycastHit[0];
        public static bool CapsuleCast(Vector3 p1, Vector3 p2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { hitInfo = default; return false; }
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation = default, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { hitInfo = default; return false; }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => new Collider[0];
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => 0;
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => new Collider[0];
        public static Collider[] OverlapCapsule(Vector3 p0, Vector3 p1, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => new Collider[0];
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => false;
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => false;
        static readonly HashSet<(int, int)> s_IgnoredLayers = new HashSet<(int, int)>();
        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) { }
        public static void IgnoreLayerCollision(int l1, int l2, bool ignore = true) { if (ignore) s_IgnoredLayers.Add((Math.Min(l1, l2), Math.Max(l1, l2))); else s_IgnoredLayers.Remove((Math.Min(l1, l2), Math.Max(l1, l2))); }
        public static bool GetIgnoreLayerCollision(int l1, int l2) => s_IgnoredLayers.Contains((Math.Min(l1, l2), Math.Max(l1, l2)));
        public static void Simulate(float step) { }
        public static void SyncTransforms() { }
    }

    [Serializable]
    public struct LayerMask
    {
        static readonly string[] s_Names = new string[32];
        static LayerMask() { s_Names[0] = "Default"; s_Names[1] = "TransparentFX"; s_Names[2] = "Ignore Raycast"; s_Names[4] = "Water"; s_Names[5] = "UI"; }
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
        public static string LayerToName(int layer) { lock (s_Names) return layer >= 0 && layer < 32 ? s_Names[layer] ?? "" : ""; }
        /// <summary>The stand-in has no project settings: a user layer name seen for the first time gets the next free user layer (8..31).</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_Names)
            {
                int i = Array.IndexOf(s_Names, layerName);
                if (i >= 0) return i;
                for (i = 8; i < 32; i++) if (s_Names[i] == null) { s_Names[i] = layerName; return i; }
                return -1;
            }
        }
        public static int GetMask(params string[] layerNames) { int m = 0; foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }

    // ---------------- ParticleSystem ----------------
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, Circle = 10, Edge = 12 }
    public enum ParticleSystemCollisionType { Planes = 0, World = 1 }
    public enum ParticleSystemCollisionMode { Collision3D = 0, Collision2D = 1 }
    public enum ParticleSystemCollisionQuality { High = 0, Medium = 1, Low = 2 }
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public float lengthScale { get; set; } = 2f;
        public float velocityScale { get; set; }
        public float cameraVelocityScale { get; set; }
        public float maxParticleSize { get; set; } = 0.5f;
        public float minParticleSize { get; set; }
        public Mesh mesh { get; set; }
        public Material trailMaterial { get; set; }
        public Vector3 pivot { get; set; }
        public int sortingFudge { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get => constantMax; set { constantMin = constantMax = value; } }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public AnimationCurve curve { get; set; }
            public AnimationCurve curveMin { get; set; }
            public AnimationCurve curveMax { get; set; }
            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; this.curve = curve; }
            public float Evaluate(float time) => mode == ParticleSystemCurveMode.Curve && curve != null ? curve.Evaluate(time) * curveMultiplier : constantMax;
            public float Evaluate(float time, float lerpFactor) => mode == ParticleSystemCurveMode.TwoConstants ? Mathf.Lerp(constantMin, constantMax, lerpFactor) : Evaluate(time);
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color color { get => colorMax; set { colorMin = colorMax = value; } }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Gradient gradient { get; set; }
            public Gradient gradientMin { get; set; }
            public Gradient gradientMax { get; set; }
            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; this.gradient = gradient; }
            public Color Evaluate(float time) => mode == ParticleSystemGradientMode.Gradient && gradient != null ? gradient.Evaluate(time) : colorMax;
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }
        public struct Burst
        {
            public float time { get; set; }
            public MinMaxCurve count { get; set; }
            public short minCount { get => (short)count.constantMin; set { var c = count; c.constantMin = value; count = c; } }
            public short maxCount { get => (short)count.constantMax; set { var c = count; c.constantMax = value; count = c; } }
            public int cycleCount { get; set; }
            public float repeatInterval { get; set; }
            public Burst(float time, short count) : this() { this.time = time; this.count = count; cycleCount = 1; }
            public Burst(float time, short minCount, short maxCount) : this() { this.time = time; count = new MinMaxCurve(minCount, maxCount); cycleCount = 1; }
            public Burst(float time, MinMaxCurve count) : this() { this.time = time; this.count = count; cycleCount = 1; }
        }
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
            public float startSize { get; set; }
            public Vector3 rotation3D { get; set; }
            public float rotation { get; set; }
            public uint randomSeed { get; set; }
            public Color32 GetCurrentColor(ParticleSystem system) => startColor;
            public float GetCurrentSize(ParticleSystem system) => startSize;
        }
        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
            public bool applyShapeToPosition { get; set; }
        }

        internal sealed class Data
        {
            public float duration = 5f, startDelay, simulationSpeed = 1f, gravityModifier = 0f;
            public bool loop = true, playOnAwake = true, prewarm;
            public MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, startRotation = 0f, rateOverTime = 10f, rateOverDistance = 0f;
            public MinMaxGradient startColor = Color.white;
            public int maxParticles = 1000;
            public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
            public ParticleSystemSimulationSpace simulationSpace;
            public ParticleSystemStopAction stopAction;
            public bool emissionEnabled = true, shapeEnabled = true;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public float shapeRadius = 1f, shapeAngle = 25f, shapeArc = 360f;
            public Vector3 shapeScale = Vector3.one, shapePosition, shapeRotation;
            public List<Burst> bursts = new List<Burst>();
            public Dictionary<string, bool> moduleEnabled = new Dictionary<string, bool>();
            public CollisionData collision = new CollisionData();
            public Data Clone()
            {
                var d = (Data)MemberwiseClone(); d.bursts = new List<Burst>(bursts); d.moduleEnabled = new Dictionary<string, bool>(moduleEnabled);
                d.collision = collision.Clone();
                return d;
            }
        }
        Data m_Data = new Data();
        float m_StartTime = -1f, m_PausedAt = -1f, m_StoppedAt = -1f;
        int m_Emitted;

        public struct MainModule
        {
            readonly ParticleSystem m_P; internal MainModule(ParticleSystem p) { m_P = p; }
            Data D => m_P.m_Data;
            public float duration { get => D.duration; set => D.duration = value; }
            public bool loop { get => D.loop; set => D.loop = value; }
            public bool prewarm { get => D.prewarm; set => D.prewarm = value; }
            public bool playOnAwake { get => D.playOnAwake; set => D.playOnAwake = value; }
            public MinMaxCurve startDelay { get => D.startDelay; set => D.startDelay = value.constant; }
            public float startDelayMultiplier { get => D.startDelay; set => D.startDelay = value; }
            public MinMaxCurve startLifetime { get => D.startLifetime; set => D.startLifetime = value; }
            public float startLifetimeMultiplier { get => D.startLifetime.constantMax; set => D.startLifetime = value; }
            public MinMaxCurve startSpeed { get => D.startSpeed; set => D.startSpeed = value; }
            public float startSpeedMultiplier { get => D.startSpeed.constantMax; set => D.startSpeed = value; }
            public MinMaxCurve startSize { get => D.startSize; set => D.startSize = value; }
            public float startSizeMultiplier { get => D.startSize.constantMax; set => D.startSize = value; }
            public MinMaxCurve startRotation { get => D.startRotation; set => D.startRotation = value; }
            public MinMaxGradient startColor { get => D.startColor; set => D.startColor = value; }
            public MinMaxCurve gravityModifier { get => D.gravityModifier; set => D.gravityModifier = value.constant; }
            public float gravityModifierMultiplier { get => D.gravityModifier; set => D.gravityModifier = value; }
            public float simulationSpeed { get => D.simulationSpeed; set => D.simulationSpeed = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => D.simulationSpace; set => D.simulationSpace = value; }
            public ParticleSystemScalingMode scalingMode { get => D.scalingMode; set => D.scalingMode = value; }
            public int maxParticles { get => D.maxParticles; set => D.maxParticles = value; }
            public ParticleSystemStopAction stopAction { get => D.stopAction; set => D.stopAction = value; }
            public Transform customSimulationSpace { get; set; }
            public bool useUnscaledTime { get; set; }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem m_P; internal EmissionModule(ParticleSystem p) { m_P = p; }
            public bool enabled { get => m_P.m_Data.emissionEnabled; set => m_P.m_Data.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => m_P.m_Data.rateOverTime; set => m_P.m_Data.rateOverTime = value; }
            public float rateOverTimeMultiplier { get => m_P.m_Data.rateOverTime.constantMax; set => m_P.m_Data.rateOverTime = value; }
            public MinMaxCurve rateOverDistance { get => m_P.m_Data.rateOverDistance; set => m_P.m_Data.rateOverDistance = value; }
            public MinMaxCurve rate { get => rateOverTime; set => rateOverTime = value; }
            public int burstCount { get => m_P.m_Data.bursts.Count; set { var b = m_P.m_Data.bursts; while (b.Count > value) b.RemoveAt(b.Count - 1); while (b.Count < value) b.Add(new Burst()); } }
            public void SetBursts(Burst[] bursts) { m_P.m_Data.bursts = new List<Burst>(bursts); }
            public void SetBursts(Burst[] bursts, int size) { m_P.m_Data.bursts = new List<Burst>(bursts.Take(size)); }
            public int GetBursts(Burst[] bursts) { var b = m_P.m_Data.bursts; for (int i = 0; i < Math.Min(b.Count, bursts.Length); i++) bursts[i] = b[i]; return b.Count; }
            public void SetBurst(int index, Burst burst) => m_P.m_Data.bursts[index] = burst;
            public Burst GetBurst(int index) => m_P.m_Data.bursts[index];
        }
        public struct ShapeModule
        {
            readonly ParticleSystem m_P; internal ShapeModule(ParticleSystem p) { m_P = p; }
            public bool enabled { get => m_P.m_Data.shapeEnabled; set => m_P.m_Data.shapeEnabled = value; }
            public ParticleSystemShapeType shapeType { get => m_P.m_Data.shapeType; set => m_P.m_Data.shapeType = value; }
            public float radius { get => m_P.m_Data.shapeRadius; set => m_P.m_Data.shapeRadius = value; }
            public float angle { get => m_P.m_Data.shapeAngle; set => m_P.m_Data.shapeAngle = value; }
            public float arc { get => m_P.m_Data.shapeArc; set => m_P.m_Data.shapeArc = value; }
            public Vector3 scale { get => m_P.m_Data.shapeScale; set => m_P.m_Data.shapeScale = value; }
            public Vector3 position { get => m_P.m_Data.shapePosition; set => m_P.m_Data.shapePosition = value; }
            public Vector3 rotation { get => m_P.m_Data.shapeRotation; set => m_P.m_Data.shapeRotation = value; }
            public Mesh mesh { get; set; }
        }
        public struct CollisionModule
        {
            readonly ParticleSystem m_P; internal CollisionModule(ParticleSystem p) { m_P = p; }
            public bool enabled { get => m_P.m_Data.collision.enabled; set => m_P.m_Data.collision.enabled = value; }
            public bool sendCollisionMessages { get => m_P.m_Data.collision.sendMessages; set => m_P.m_Data.collision.sendMessages = value; }
            public LayerMask collidesWith { get => m_P.m_Data.collision.mask; set => m_P.m_Data.collision.mask = value; }
            public ParticleSystemCollisionType type { get => m_P.m_Data.collision.type; set => m_P.m_Data.collision.type = value; }
            public ParticleSystemCollisionMode mode { get => m_P.m_Data.collision.mode; set => m_P.m_Data.collision.mode = value; }
            public MinMaxCurve bounce { get => m_P.m_Data.collision.bounce; set => m_P.m_Data.collision.bounce = value; }
            public MinMaxCurve dampen { get => m_P.m_Data.collision.dampen; set => m_P.m_Data.collision.dampen = value; }
            public MinMaxCurve lifetimeLoss { get => m_P.m_Data.collision.lifetimeLoss; set => m_P.m_Data.collision.lifetimeLoss = value; }
            public float radiusScale { get => m_P.m_Data.collision.radiusScale; set => m_P.m_Data.collision.radiusScale = value; }
            public ParticleSystemCollisionQuality quality { get; set; }
        }
        internal sealed class CollisionData
        {
            public bool enabled, sendMessages; public LayerMask mask = -1; public ParticleSystemCollisionType type; public ParticleSystemCollisionMode mode;
            public MinMaxCurve bounce = 1f, dampen = 0f, lifetimeLoss = 0f; public float radiusScale = 1f;
            public CollisionData Clone() => (CollisionData)MemberwiseClone();
        }
        /// <summary>Modules that only carry an enabled flag here.</summary>
        public struct ToggleModule
        {
            readonly ParticleSystem m_P; readonly string m_Name; internal ToggleModule(ParticleSystem p, string name) { m_P = p; m_Name = name; }
            public bool enabled { get => m_P.m_Data.moduleEnabled.TryGetValue(m_Name, out var e) && e; set => m_P.m_Data.moduleEnabled[m_Name] = value; }
        }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public ToggleModule velocityOverLifetime => new ToggleModule(this, "velocityOverLifetime");
        public ToggleModule limitVelocityOverLifetime => new ToggleModule(this, "limitVelocityOverLifetime");
        public ToggleModule forceOverLifetime => new ToggleModule(this, "forceOverLifetime");
        public ToggleModule colorOverLifetime => new ToggleModule(this, "colorOverLifetime");
        public ToggleModule colorBySpeed => new ToggleModule(this, "colorBySpeed");
        public ToggleModule sizeOverLifetime => new ToggleModule(this, "sizeOverLifetime");
        public ToggleModule sizeBySpeed => new ToggleModule(this, "sizeBySpeed");
        public ToggleModule rotationOverLifetime => new ToggleModule(this, "rotationOverLifetime");
        public ToggleModule noise => new ToggleModule(this, "noise");
        public CollisionModule collision => new CollisionModule(this);
        public ToggleModule trigger => new ToggleModule(this, "trigger");
        public ToggleModule subEmitters => new ToggleModule(this, "subEmitters");
        public ToggleModule textureSheetAnimation => new ToggleModule(this, "textureSheetAnimation");
        public ToggleModule lights => new ToggleModule(this, "lights");
        public ToggleModule trails => new ToggleModule(this, "trails");

        // legacy accessors
        public float duration => m_Data.duration;
        public bool loop { get => m_Data.loop; set => m_Data.loop = value; }
        public bool playOnAwake { get => m_Data.playOnAwake; set => m_Data.playOnAwake = value; }
        public float startDelay { get => m_Data.startDelay; set => m_Data.startDelay = value; }
        public float startLifetime { get => m_Data.startLifetime.constantMax; set => m_Data.startLifetime = value; }
        public float startSpeed { get => m_Data.startSpeed.constantMax; set => m_Data.startSpeed = value; }
        public float startSize { get => m_Data.startSize.constantMax; set => m_Data.startSize = value; }
        public Color startColor { get => m_Data.startColor.colorMax; set => m_Data.startColor = value; }
        public float playbackSpeed { get => m_Data.simulationSpeed; set => m_Data.simulationSpeed = value; }
        public float emissionRate { get => m_Data.rateOverTime.constantMax; set => m_Data.rateOverTime = value; }
        public bool enableEmission { get => m_Data.emissionEnabled; set => m_Data.emissionEnabled = value; }
        public int maxParticles { get => m_Data.maxParticles; set => m_Data.maxParticles = value; }
        public uint randomSeed { get; set; }
        public bool useAutoRandomSeed { get; set; } = true;

        float Elapsed => ((m_PausedAt >= 0f ? m_PausedAt : Time.time) - m_StartTime) * m_Data.simulationSpeed;
        float Life => m_Data.startDelay + m_Data.duration + m_Data.startLifetime.constantMax;
        public bool isPlaying
        {
            get
            {
                if (m_StartTime < 0f || m_PausedAt >= 0f) return false;
                if (m_StoppedAt >= 0f) { if (Time.time - m_StoppedAt >= m_Data.startLifetime.constantMax / Math.Max(0.0001f, m_Data.simulationSpeed)) { Finish(); return false; } return true; }
                if (!m_Data.loop && Elapsed >= Life) { Finish(); return false; }
                return true;
            }
        }
        public bool isEmitting => isPlaying && m_StoppedAt < 0f && (m_Data.loop || Elapsed < m_Data.startDelay + m_Data.duration);
        public bool isStopped => m_StartTime < 0f || !isPlaying && m_PausedAt < 0f;
        public bool isPaused => m_PausedAt >= 0f;
        public int particleCount => isPlaying ? Math.Min(m_Data.maxParticles, m_Emitted + (isEmitting ? (int)(m_Data.rateOverTime.constantMax * Math.Min(Elapsed, m_Data.startLifetime.constantMax)) : 0)) : 0;
        public float time { get => m_StartTime < 0f ? 0f : (m_Data.loop ? Elapsed % Math.Max(0.0001f, m_Data.duration) : Math.Min(Elapsed, m_Data.duration)); set { if (m_StartTime >= 0f) m_StartTime = Time.time - value; } }
        void Finish()
        {
            m_StartTime = -1f; m_StoppedAt = -1f; m_Emitted = 0;
            if (m_Data.stopAction == ParticleSystemStopAction.Disable) gameObject.SetActive(false);
            else if (m_Data.stopAction == ParticleSystemStopAction.Destroy) Destroy(gameObject);
        }
        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Systems(withChildren)) { if (p.m_PausedAt >= 0f && p.m_StartTime >= 0f) { p.m_StartTime += Time.time - p.m_PausedAt; p.m_PausedAt = -1f; } else if (p.m_StartTime < 0f || p.m_StoppedAt >= 0f) { p.m_StartTime = Time.time; p.m_StoppedAt = -1f; p.m_PausedAt = -1f; } } }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var p in Systems(withChildren))
            {
                if (p.m_StartTime < 0f) continue;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) { p.m_StartTime = -1f; p.m_StoppedAt = -1f; p.m_PausedAt = -1f; p.m_Emitted = 0; }
                else if (p.m_StoppedAt < 0f) p.m_StoppedAt = Time.time;
            }
        }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { foreach (var p in Systems(withChildren)) if (p.m_StartTime >= 0f && p.m_PausedAt < 0f) p.m_PausedAt = Time.time; }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { foreach (var p in Systems(withChildren)) p.m_Emitted = 0; }
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren) => Systems(withChildren).Any(p => p.isPlaying);
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true) { foreach (var p in Systems(withChildren)) { p.m_StartTime = Time.time - t; p.m_PausedAt = Time.time; } }
        public void Emit(int count) { m_Emitted += count; if (m_StartTime < 0f) { m_StartTime = Time.time; } }
        public void Emit(EmitParams emitParams, int count) => Emit(count);
        public int GetParticles(Particle[] particles) => 0;
        public int GetParticles(Particle[] particles, int size) => 0;
        public void SetParticles(Particle[] particles, int size) { m_Emitted = size; }
        public void SetParticles(Particle[] particles) { m_Emitted = particles.Length; }
        internal override void OnEngineEnable() { if (m_Data.playOnAwake && m_StartTime < 0f) Play(false); }
        internal override void OnEngineDisable() { m_StartTime = -1f; m_StoppedAt = -1f; m_PausedAt = -1f; m_Emitted = 0; }
        internal override void OnCloned(Component original) { m_Data = m_Data.Clone(); m_StartTime = -1f; m_StoppedAt = -1f; m_PausedAt = -1f; m_Emitted = 0; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool SetFloat(string name, float value) { m_Params[name] = value; return true; }
        public bool GetFloat(string name, out float value) => m_Params.TryGetValue(name, out value);
        public bool ClearFloat(string name) => m_Params.Remove(name);
        public AudioMixerGroup[] FindMatchingGroups(string subPath) => new AudioMixerGroup[0];
        public AudioMixerSnapshot FindSnapshot(string name) => new AudioMixerSnapshot { name = name };
    }
    public class AudioMixerGroup : Object { public AudioMixer audioMixer { get; set; } }
    public class AudioMixerSnapshot : Object { public void TransitionTo(float timeToReach) { } }
}
