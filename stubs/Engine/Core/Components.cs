// Stand-in for UnityEngine scene components: Camera, Light, Skybox, renderers (SkinnedMeshRenderer, SpriteRenderer,
// LineRenderer, TextMesh), audio (AudioSource, AudioListener), physics (colliders, Rigidbody, CharacterController,
// Physics, LayerMask) and ParticleSystem. Nothing is drawn, heard or simulated; their state is kept and playing
// flags run out with game time. (UnityEngine.XR.XRSettings is in stubs/Engine/Assets.)
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
    // ---------------- Camera ----------------
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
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
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        /// <summary>
        /// Always sized from Screen, even with a targetTexture set; Unity uses the texture's size
        /// then.
        /// </summary>
        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
        public RenderTexture targetTexture { get; set; }
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; } = true;
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;

        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main => EngineLoop.FindObjects(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        /// <summary>
        /// Unity gives the camera being rendered right now and null outside rendering, but here it
        /// is always Camera.main.
        /// </summary>
        public static Camera current => main;
        public static Camera[] allCameras => EngineLoop.FindObjects(typeof(Camera), false).Cast<Camera>().Where(c => c.enabled).ToArray();
        /// <summary>
        /// Nothing is drawn; Unity renders the camera when this is called.
        /// </summary>
        public void Render() { }

        // camera space: x right, y up, z forward (distance); real projection arithmetic
        float HalfH(float z) => orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var c = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float hh = HalfH(c.z), hw = hh * aspect;
            return hh == 0f ? new Vector3(0.5f, 0.5f, c.z) : new Vector3(c.x / hw * 0.5f + 0.5f, c.y / hh * 0.5f + 0.5f, c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float hh = HalfH(p.z), hw = hh * aspect;
            return transform.position + transform.rotation * new Vector3((p.x - 0.5f) * 2f * hw, (p.y - 0.5f) * 2f * hh, p.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 p) { var r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { var r = pixelRect; return new Vector3(r.width != 0 ? (p.x - r.x) / r.width : 0, r.height != 0 ? (p.y - r.y) / r.height : 0, p.z); }
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
        public Ray ViewportPointToRay(Vector3 p)
        {
            if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
            return new Ray(transform.position, ViewportToWorldPoint(new Vector3(p.x, p.y, 1f)) - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
    }

    // ---------------- Light / environment ----------------
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum LightmapsMode { NonDirectional = 0, CombinedDirectional = 1 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public LightShadows shadows { get; set; }
        public int cullingMask { get; set; } = -1;
    }
    public class Skybox : Behaviour { public Material material { get; set; } }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f);
    }
    public static class LightmapSettings
    {
        public static LightmapsMode lightmapsMode { get; set; } = LightmapsMode.NonDirectional;
    }

    // ---------------- Renderers ----------------
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; } = new Mesh();
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public bool updateWhenOffscreen { get; set; }
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }
    public class LineRenderer : Renderer
    {
        Vector3[] m_Pos = new Vector3[2];
        public int positionCount { get => m_Pos.Length; set => Array.Resize(ref m_Pos, Math.Max(0, value)); }
        public void SetPosition(int index, Vector3 position) { if (index >= 0 && index < m_Pos.Length) m_Pos[index] = position; }
        public Vector3 GetPosition(int index) => m_Pos[index];
        /// <summary>
        /// The array is replaced, so positionCount becomes the array's length; Unity copies into
        /// the existing positions and leaves positionCount as it was.
        /// </summary>
        public void SetPositions(Vector3[] positions) { m_Pos = (Vector3[])positions.Clone(); }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        internal override void OnCloned(Component original) { base.OnCloned(original); m_Pos = (Vector3[])m_Pos.Clone(); }
    }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "Hello World";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public float characterSize { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }

    // ---------------- Audio ----------------
    /// <summary>Nothing is heard: isPlaying is true from Play until Stop or until the clip's length has passed (unless looping).</summary>
    public sealed class AudioSource : Behaviour
    {
        float m_StartTime = -1f, m_PausedAt = -1f, m_OneShotEnd = -1f;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        float Elapsed => ((m_PausedAt >= 0f ? m_PausedAt : Time.time) - m_StartTime) * Math.Abs(pitch);
        public bool isPlaying
        {
            get
            {
                if (m_OneShotEnd >= 0f && Time.time < m_OneShotEnd) return true;
                if (m_StartTime < 0f || m_PausedAt >= 0f || clip == null) return false;
                if (!loop && Elapsed >= clip.length) { m_StartTime = -1f; return false; }
                return true;
            }
        }
        public float time
        {
            get => m_StartTime < 0f || clip == null ? 0f : loop && clip.length > 0 ? Elapsed % clip.length : Math.Min(Elapsed, clip.length);
            set { if (m_StartTime >= 0f) m_StartTime = (m_PausedAt >= 0f ? m_PausedAt : Time.time) - value / Math.Max(0.0001f, Math.Abs(pitch)); }
        }
        public void Play() { if (clip == null) return; m_StartTime = Time.time; m_PausedAt = -1f; }
        public void PlayDelayed(float delay) { if (clip == null) return; m_StartTime = Time.time + delay; m_PausedAt = -1f; }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) m_OneShotEnd = Math.Max(m_OneShotEnd, Time.time + clip.length); }
        /// <summary>
        /// Does nothing here; Unity creates a temporary object with an AudioSource at the position
        /// and plays the clip from it.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
        public void Stop() { m_StartTime = -1f; m_PausedAt = -1f; m_OneShotEnd = -1f; }
        public void Pause() { if (m_StartTime >= 0f && m_PausedAt < 0f) m_PausedAt = Time.time; }
        public void UnPause() { if (m_PausedAt >= 0f) { m_StartTime += Time.time - m_PausedAt; m_PausedAt = -1f; } }
        internal override void OnEngineEnable() { if (playOnAwake && enabled && clip != null) Play(); }
        internal override void OnEngineDisable() { Stop(); }
    }
    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    // ---------------- Physics: no colliders take part in queries, nothing is simulated ----------------
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, CollidedSides = 1, Above = 2, CollidedAbove = 2, Below = 4, CollidedBelow = 4 }
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        /// <summary>
        /// A zero-size box at the object's position, so MeshCollider has no extent here; Unity
        /// gives the collider's world-space bounding box.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
        /// <summary>
        /// Always a miss here; Unity tests the ray against this collider.
        /// </summary>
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
        /// <summary>
        /// The radius is not scaled by the transform here, while Unity's bounds grow with the
        /// object's scale.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * radius * 2f);
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        /// <summary>
        /// Scale and rotation are ignored here: the box is laid along the local direction axis at
        /// the unscaled size, where Unity accounts for both.
        /// </summary>
        public override Bounds bounds { get { var s = Vector3.one * radius * 2f; s[direction] = Math.Max(height, radius * 2f); return new Bounds(transform.TransformPoint(center), s); } }
    }
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
    }

    /// <summary>No physics: Move translates the object, nothing blocks it, and the controller always stands on ground.</summary>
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
        public Vector3 velocity { get; private set; }
        public bool isGrounded => true;
        public CollisionFlags collisionFlags => CollisionFlags.None;
        public CollisionFlags Move(Vector3 motion)
        {
            if (motion.sqrMagnitude >= minMoveDistance * minMoveDistance) transform.position += motion;
            velocity = Time.deltaTime > 0 ? motion / Time.deltaTime : Vector3.zero;
            return CollisionFlags.None;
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
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;
        /// <summary>
        /// Forces and torques are dropped, and velocity never moves the object; Unity applies them
        /// in the physics simulation.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
        public void Sleep() { }
        public void WakeUp() { }
    }

    /// <summary>No colliders exist for queries: every cast finds nothing.</summary>
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => false;
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { hitInfo = default; return false; }
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => false;
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { hitInfo = default; return false; }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => new RaycastHit[0];
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => false;
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { hitInfo = default; return false; }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => new Collider[0];
        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) { }
        public static void IgnoreLayerCollision(int l1, int l2, bool ignore = true) { }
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
        /// <summary>The stand-in has no project settings: a user layer name seen for the first time gets the highest free user layer
        /// (31 down to 8), away from the low user layers that scripts set by number.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_Names)
            {
                int i = Array.IndexOf(s_Names, layerName);
                if (i >= 0) return i;
                // A name no layer has gets a free user layer here, whereas Unity returns -1 for
                // it.
                for (i = 31; i >= 8; i--) if (s_Names[i] == null) { s_Names[i] = layerName; return i; }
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
    public class ParticleSystemRenderer : Renderer { }

    /// <summary>Nothing is emitted: isPlaying is true from Play (or activation with playOnAwake) until Stop plus the particles' lifetime,
    /// or, when not looping, until delay + duration + lifetime have passed.</summary>
    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float constant { get => constantMax; set { constantMin = constantMax = value; } }
            public MinMaxCurve(float constant) : this() { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) : this() { constantMin = min; constantMax = max; }
            public float Evaluate(float time) => constantMax;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        [Serializable]
        public struct MinMaxGradient
        {
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Color color { get => colorMax; set { colorMin = colorMax = value; } }
            public MinMaxGradient(Color color) : this() { colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { colorMin = min; colorMax = max; }
            public Color Evaluate(float time) => colorMax;
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        sealed class Data
        {
            public float duration = 5f, startDelay, simulationSpeed = 1f;
            public bool loop = true, playOnAwake = true, emission = true, collision, sendCollisionMessages;
            public MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, rateOverTime = 10f;
            public MinMaxGradient startColor = Color.white;
            public int maxParticles = 1000;
            public LayerMask collidesWith = -1;
            public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
            public ParticleSystemSimulationSpace simulationSpace;
            public ParticleSystemStopAction stopAction;
            public Data Clone() => (Data)MemberwiseClone();
        }
        Data m_Data = new Data();
        float m_StartTime = -1f, m_PausedAt = -1f, m_StoppedAt = -1f;

        public struct MainModule
        {
            readonly ParticleSystem m_P; internal MainModule(ParticleSystem p) { m_P = p; }
            Data D => m_P.m_Data;
            public float duration { get => D.duration; set => D.duration = value; }
            public bool loop { get => D.loop; set => D.loop = value; }
            public bool playOnAwake { get => D.playOnAwake; set => D.playOnAwake = value; }
            public MinMaxCurve startDelay { get => D.startDelay; set => D.startDelay = value.constant; }
            public MinMaxCurve startLifetime { get => D.startLifetime; set => D.startLifetime = value; }
            public MinMaxCurve startSpeed { get => D.startSpeed; set => D.startSpeed = value; }
            public MinMaxCurve startSize { get => D.startSize; set => D.startSize = value; }
            public MinMaxGradient startColor { get => D.startColor; set => D.startColor = value; }
            public float simulationSpeed { get => D.simulationSpeed; set => D.simulationSpeed = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => D.simulationSpace; set => D.simulationSpace = value; }
            public ParticleSystemScalingMode scalingMode { get => D.scalingMode; set => D.scalingMode = value; }
            public int maxParticles { get => D.maxParticles; set => D.maxParticles = value; }
            public ParticleSystemStopAction stopAction { get => D.stopAction; set => D.stopAction = value; }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem m_P; internal EmissionModule(ParticleSystem p) { m_P = p; }
            public bool enabled { get => m_P.m_Data.emission; set => m_P.m_Data.emission = value; }
            public MinMaxCurve rateOverTime { get => m_P.m_Data.rateOverTime; set => m_P.m_Data.rateOverTime = value; }
        }
        public struct CollisionModule
        {
            readonly ParticleSystem m_P; internal CollisionModule(ParticleSystem p) { m_P = p; }
            public bool enabled { get => m_P.m_Data.collision; set => m_P.m_Data.collision = value; }
            public bool sendCollisionMessages { get => m_P.m_Data.sendCollisionMessages; set => m_P.m_Data.sendCollisionMessages = value; }
            public LayerMask collidesWith { get => m_P.m_Data.collidesWith; set => m_P.m_Data.collidesWith = value; }
        }
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public CollisionModule collision => new CollisionModule(this);
        public bool loop { get => m_Data.loop; set => m_Data.loop = value; }
        public float duration => m_Data.duration;

        float Elapsed => ((m_PausedAt >= 0f ? m_PausedAt : Time.time) - m_StartTime) * m_Data.simulationSpeed;
        public bool isPlaying
        {
            get
            {
                if (m_StartTime < 0f || m_PausedAt >= 0f) return false;
                float life = m_Data.startLifetime.constantMax;
                if (m_StoppedAt >= 0f ? (Time.time - m_StoppedAt) * m_Data.simulationSpeed >= life : !m_Data.loop && Elapsed >= m_Data.startDelay + m_Data.duration + life) { Finish(); return false; }
                return true;
            }
        }
        public bool isEmitting => isPlaying && m_StoppedAt < 0f && (m_Data.loop || Elapsed < m_Data.startDelay + m_Data.duration);
        public bool isStopped => !isPlaying && m_PausedAt < 0f;
        public bool isPaused => m_PausedAt >= 0f;
        public float time { get => m_StartTime < 0f ? 0f : m_Data.loop ? Elapsed % Math.Max(0.0001f, m_Data.duration) : Math.Min(Elapsed, m_Data.duration); set { if (m_StartTime >= 0f) m_StartTime = Time.time - value; } }
        void Finish()
        {
            m_StartTime = -1f; m_StoppedAt = -1f;
            if (m_Data.stopAction == ParticleSystemStopAction.Disable) gameObject.SetActive(false);
            else if (m_Data.stopAction == ParticleSystemStopAction.Destroy) Destroy(gameObject);
        }
        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var p in Systems(withChildren))
            {
                if (p.m_PausedAt >= 0f && p.m_StartTime >= 0f) { p.m_StartTime += Time.time - p.m_PausedAt; p.m_PausedAt = -1f; }
                else if (!p.isPlaying || p.m_StoppedAt >= 0f) { p.m_StartTime = Time.time; p.m_StoppedAt = -1f; p.m_PausedAt = -1f; }
            }
        }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var p in Systems(withChildren))
            {
                if (p.m_StartTime < 0f) continue;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) { p.m_StartTime = -1f; p.m_StoppedAt = -1f; p.m_PausedAt = -1f; }
                else if (p.m_StoppedAt < 0f) p.m_StoppedAt = Time.time;
            }
        }
        public void Pause(bool withChildren = true) { foreach (var p in Systems(withChildren)) if (p.m_StartTime >= 0f && p.m_PausedAt < 0f) p.m_PausedAt = Time.time; }
        /// <summary>
        /// Does nothing, so isPlaying is unchanged; Unity removes all live particles.
        /// </summary>
        public void Clear(bool withChildren = true) { }
        public bool IsAlive(bool withChildren = true) => Systems(withChildren).Any(p => p.isPlaying);
        /// <summary>
        /// The restart argument is ignored: each system is always placed t seconds in and paused,
        /// whereas Unity with restart false advances from its current time.
        /// </summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true) { foreach (var p in Systems(withChildren)) { p.m_StartTime = Time.time - t; p.m_PausedAt = Time.time; } }
        public void Emit(int count) { if (!isPlaying) m_StartTime = Time.time; }
        internal override void OnEngineEnable() { if (m_Data.playOnAwake && m_StartTime < 0f) Play(false); }
        internal override void OnEngineDisable() { m_StartTime = -1f; m_StoppedAt = -1f; m_PausedAt = -1f; }
        internal override void OnCloned(Component original) { m_Data = m_Data.Clone(); m_StartTime = -1f; m_StoppedAt = -1f; m_PausedAt = -1f; }
    }
}
