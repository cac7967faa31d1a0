// Stand-in for Unity's built-in components. Rendering, sound and physics are plain: renderers keep
// materials and a mesh size for their bounds, cameras project with their field of view, sources
// and animations keep play state over time, rigidbodies fall under Physics.gravity, rays hit
// nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Stubs;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public class Renderer : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        [SerializeField] internal Material[] m_Materials = new Material[0];
        /// <summary>Size and centre of the mesh in local space: the placeholder model's extent.</summary>
        [SerializeField] internal Vector3 m_Size;
        [SerializeField] internal Vector3 m_Center;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        /// <summary>
        /// Unity's materials getter copies the shared materials onto this renderer; in this stub
        /// materials and sharedMaterials give the same objects, so a change made through one shows
        /// in the other.
        /// </summary>
        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); } }
        public Material sharedMaterial { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; } }
        public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        public int sortingOrder { get; set; }
        public Bounds bounds
        {
            get
            {
                var e = m_Size * 0.5f;
                var b = new Bounds(transform.TransformPoint(m_Center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(m_Center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }
    public class BoxCollider : Collider { public Vector3 center { get; set; } public Vector3 size { get; set; } = Vector3.one; }

    public class Rigidbody : Component
    {
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        public Vector3 velocity { get; set; }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.GetComponent<Rigidbody>(); } }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        /// <summary>Moves each non-kinematic rigidbody by its velocity; gravity pulls it.</summary>
        internal static void Simulate()
        {
            float dt = Time.deltaTime;
            foreach (Rigidbody rb in Engine.LiveComponents(typeof(Rigidbody)).ToList())
            {
                if (rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                rb.transform.position += rb.velocity * dt;
            }
        }
        /// <summary>
        /// None of these raycasts hits anything in this stub, unlike Unity, which tests them
        /// against colliders.
        /// </summary>
        public static bool Raycast(Ray ray) { return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default(RaycastHit); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default(RaycastHit); return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
        /// <summary>
        /// Always empty in this stub; Unity returns every collider the ray crosses.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return new RaycastHit[0]; }
    }

    public class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_Depth;
        public static Camera main
        {
            get { return (Camera)Engine.LiveComponents(typeof(Camera)).FirstOrDefault(c => ((Camera)c).enabled && ((Camera)c).CompareTag("MainCamera")); }
        }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public RenderTexture targetTexture { get; set; }
        public float aspect { get { return pixelWidth / (float)pixelHeight; } }
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        /// <summary>Nothing is drawn: the target keeps blank pixels.</summary>
        public void Render() { }

        Vector3 ViewLocal(Vector3 screen, float z)
        {
            float nx = 2f * screen.x / pixelWidth - 1f, ny = 2f * screen.y / pixelHeight - 1f;
            if (m_Orthographic) return new Vector3(nx * m_OrthographicSize * aspect, ny * m_OrthographicSize, z);
            float t = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(nx * t * aspect * z, ny * t * z, z);
        }
        public Ray ScreenPointToRay(Vector3 position)
        {
            var t = transform;
            if (m_Orthographic) return new Ray(t.position + t.rotation * ViewLocal(position, 0f), t.forward);
            return new Ray(t.position, t.rotation * ViewLocal(position, 1f));
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return transform.position + transform.rotation * ViewLocal(position, position.z); }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float nx, ny;
            if (m_Orthographic) { nx = l.x / (m_OrthographicSize * aspect); ny = l.y / m_OrthographicSize; }
            else
            {
                float t = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
                nx = l.x / (l.z * t * aspect); ny = l.y / (l.z * t);
            }
            return new Vector3((nx + 1f) * 0.5f * pixelWidth, (ny + 1f) * 0.5f * pixelHeight, l.z);
        }
    }

    public enum LightType { Spot, Directional, Point, Area }
    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10f;
        public LightType type { get; set; } = LightType.Directional;
    }

    public class AudioSource : MonoBehaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] bool m_Loop;
        double m_Start; double? m_PausedAt; bool m_Playing;
        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public int playCount { get; private set; }
        float Elapsed { get { return (float)((m_PausedAt ?? Engine.Now) - m_Start); } }
        public float time { get { return m_Playing ? Elapsed : 0f; } set { m_Start = (m_PausedAt ?? Engine.Now) - value; } }
        public bool isPlaying { get { return m_Playing && m_PausedAt == null && (m_Loop || (m_Clip != null && Elapsed < m_Clip.length)); } }
        void OnEnable() { if (m_PlayOnAwake && m_Clip != null) Play(); }
        void OnDisable() { m_Playing = false; }
        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (m_Clip == null) return;
            m_Playing = true; m_PausedAt = null; m_Start = Engine.Now; playCount++;
            Debug.Log("[Audio] Play " + m_Clip.name + " on " + name);
        }
        /// <summary>
        /// The delay is ignored in this stub and play starts at once, unlike Unity, which waits
        /// that many samples first.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        /// <summary>
        /// No sound is played and volumeScale is ignored; the call only counts the play and logs
        /// it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { playCount++; Debug.Log("[Audio] PlayOneShot " + (clip == null ? "null" : clip.name) + " on " + name); }
        public void Stop() { m_Playing = false; m_PausedAt = null; }
        public void Pause() { if (m_Playing && m_PausedAt == null) m_PausedAt = Engine.Now; }
        public void UnPause() { if (m_PausedAt != null) { m_Start += Engine.Now - m_PausedAt.Value; m_PausedAt = null; } }
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public sealed class AnimationState
    {
        internal double m_Start; internal bool m_Playing;
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float length { get { return clip == null ? 0f : clip.length; } }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public bool enabled { get { return m_Playing; } set { m_Playing = value; } }
        public float time { get { return m_Playing ? (float)(Engine.Now - m_Start) * speed : 0f; } set { m_Start = Engine.Now - value / speed; } }
        public float normalizedTime { get { return length > 0 ? time / length : 0f; } set { time = value * length; } }
        internal bool Running { get { return m_Playing && (wrapMode == WrapMode.Loop || time < length); } }
        internal double EndTime { get { return m_Start + length / speed; } }
    }

    public class Animation : MonoBehaviour, IEnumerable
    {
        [SerializeField] internal AnimationClip[] clips = new AnimationClip[0];
        [SerializeField] AnimationClip m_Clip;
        [SerializeField] bool m_PlayAutomatically = true;
        Dictionary<string, AnimationState> m_States;
        readonly Queue<string> m_Queue = new Queue<string>();
        public AnimationClip clip { get { return m_Clip ?? clips.FirstOrDefault(); } set { m_Clip = value; } }
        public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }
        public WrapMode wrapMode { get; set; }
        Dictionary<string, AnimationState> States
        {
            get
            {
                if (m_States == null)
                {
                    m_States = new Dictionary<string, AnimationState>();
                    foreach (var c in clips.Concat(new[] { m_Clip }).Where(c => c != null))
                        m_States[c.name] = new AnimationState { name = c.name, clip = c, wrapMode = c.wrapMode };
                }
                return m_States;
            }
        }
        public AnimationState this[string name] { get { Advance(); return States.TryGetValue(name, out var s) ? s : null; } }
        public IEnumerator GetEnumerator() { return States.Values.ToList().GetEnumerator(); }
        void OnEnable() { if (m_PlayAutomatically && clip != null) Play(); }

        void Advance()
        {
            while (m_Queue.Count > 0)
            {
                var running = States.Values.FirstOrDefault(s => s.m_Playing);
                if (running != null && running.Running) return;
                double at = running != null ? running.EndTime : Engine.Now;
                if (running != null) running.m_Playing = false;
                var next = States[m_Queue.Dequeue()];
                next.m_Playing = true; next.m_Start = at;
            }
        }
        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            if (!States.TryGetValue(animation, out var state))
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            m_Queue.Clear();
            foreach (var s in States.Values) s.m_Playing = false;
            state.m_Playing = true; state.m_Start = Engine.Now;
            return true;
        }
        /// <summary>
        /// The switch is immediate and fadeLength is ignored in this stub, unlike Unity, which
        /// blends between animations over the fade length.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation); }
        /// <summary>
        /// A queued crossfade is a plain queued play here, with no blend and with the queue mode
        /// ignored.
        /// </summary>
        public AnimationState CrossFadeQueued(string animation) { return PlayQueued(animation); }
        public AnimationState CrossFadeQueued(string animation, float fadeLength) { return PlayQueued(animation); }
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return PlayQueued(animation); }
        public AnimationState PlayQueued(string animation)
        {
            if (!States.TryGetValue(animation, out var state)) return null;
            m_Queue.Enqueue(animation);
            Advance();
            return state;
        }
        public bool IsPlaying(string name) { Advance(); return States.TryGetValue(name, out var s) && s.Running; }
        public bool isPlaying { get { Advance(); return States.Values.Any(s => s.Running); } }
        public void Stop() { m_Queue.Clear(); foreach (var s in States.Values) s.m_Playing = false; }
        public void Stop(string name) { if (States.TryGetValue(name, out var s)) s.m_Playing = false; }
    }

    public struct AnimatorStateInfo
    {
        readonly string m_Name;
        internal AnimatorStateInfo(string name, float normalizedTime, float length) { m_Name = name; this.normalizedTime = normalizedTime; this.length = length; }
        public float normalizedTime { get; private set; }
        public float length { get; private set; }
        public bool IsName(string name) { return name == m_Name; }
    }

    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        string m_State = "";
        double m_Enter;
        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }
        public float speed { get; set; } = 1f;
        /// <summary>The state entered last: by Play, or the state a trigger leads to, which bears its name.</summary>
        void Enter(string state) { m_State = state; m_Enter = Engine.Now; }
        float Length(string state)
        {
            var c = m_Controller == null ? null : m_Controller.animationClips.FirstOrDefault(a => a != null && a.name == state);
            return c != null && c.length > 0 ? c.length : 1f;
        }
        /// <summary>
        /// In this stub a trigger enters the state of the same name at once, unlike Unity, where a
        /// trigger is a parameter that the controller's transitions use.
        /// </summary>
        public void SetTrigger(string name) { m_Params[name] = true; Enter(name); }
        public void SetInteger(string name, int value) { m_Params[name] = value; }
        public int GetInteger(string name) { return m_Params.TryGetValue(name, out var v) && v is int i ? i : 0; }
        public bool GetBool(string name) { return m_Params.TryGetValue(name, out var v) && v is bool b && b; }
        public void SetFloat(string name, float value) { m_Params[name] = value; }
        public float GetFloat(string name) { return m_Params.TryGetValue(name, out var v) && v is float f ? f : 0f; }
        public void Play(string stateName) { Enter(stateName); }
        /// <summary>
        /// The layer is ignored here; Unity plays the state on that layer.
        /// </summary>
        public void Play(string stateName, int layer) { Enter(stateName); }
        public void Play(string stateName, int layer, float normalizedTime) { Enter(stateName); m_Enter -= normalizedTime * Length(stateName); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float len = Length(m_State);
            return new AnimatorStateInfo(m_State, (float)(Engine.Now - m_Enter) * speed / len, len);
        }
    }

    public class ParticleSystem : MonoBehaviour
    {
        [SerializeField] float m_Duration = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;
        double m_Start; bool m_Playing;
        public float duration { get { return m_Duration; } set { m_Duration = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool isPlaying { get { return IsAlive(false); } }
        void OnEnable() { if (m_PlayOnAwake) Play(); }
        public void Play() { Play(true); }
        /// <summary>
        /// withChildren is ignored in this stub, so child systems do not start, unlike Unity, which
        /// plays them too.
        /// </summary>
        public void Play(bool withChildren) { m_Playing = true; m_Start = Engine.Now; }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { m_Playing = false; }
        /// <summary>
        /// Pausing here stops the system, and a later Play restarts it from zero, unlike Unity,
        /// where Play resumes the paused particles.
        /// </summary>
        public void Pause() { m_Playing = false; }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            bool alive = m_Playing && (m_Loop || Engine.Now - m_Start < m_Duration);
            if (withChildren && !alive) alive = GetComponentsInChildren<ParticleSystem>().Any(p => p != this && p.IsAlive(false));
            return alive;
        }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }
}
