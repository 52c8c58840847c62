// Stand-in for the Unity engine: the built-in components and assets that the scripts use. They keep
// what is set; cameras project, physics queries test collider bounds, and the Animator runs the
// StateMachineBehaviours that the host put on its states. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private Rect m_Rect = new(0, 0, 1, 1);
        public float fieldOfView = 60f;

        public Rect rect { get => m_Rect; set => m_Rect = value; }

        public static Camera main => Engine.AllObjects()
            .Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        /// <summary>Perspective projection through this camera's transform into its viewport (0 to 1).</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = Screen.width * m_Rect.width / (Screen.height * m_Rect.height);
            return new(0.5f + local.x / (local.z * tan * aspect) * 0.5f, 0.5f + local.y / (local.z * tan) * 0.5f, local.z);
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public struct AnimatorStateInfo
    {
        internal string name;

        public bool IsName(string name) => this.name == name;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] private readonly Dictionary<string, object> parameters = new();
        [NonSerialized] internal Dictionary<string, StateMachineBehaviour[]> behaviours = new();
        [NonSerialized] private string state;

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
        /// <summary>
        /// No transitions read parameters here, so a trigger stays set until ResetTrigger, whereas
        /// Unity clears a trigger when a transition consumes it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters[name] = false;

        /// <summary>
        /// The layer index is ignored; every layer reports the one state last set by Play.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new() { name = state };

        /// <summary>
        /// The switch happens inside this call, with OnStateExit and OnStateEnter run at once;
        /// Unity applies Play during its next animation update.
        /// </summary>
        public void Play(string stateName)
        {
            if (state != null && behaviours.TryGetValue(state, out StateMachineBehaviour[] exits))
            {
                foreach (StateMachineBehaviour b in exits)
                    b.OnStateExit(this, new AnimatorStateInfo { name = state }, 0);
            }
            state = stateName;
            if (behaviours.TryGetValue(state, out StateMachineBehaviour[] enters))
            {
                foreach (StateMachineBehaviour b in enters)
                    b.OnStateEnter(this, new AnimatorStateInfo { name = state }, 0);
            }
        }

        /// <summary>
        /// The duration is ignored, so this switches at once like Play instead of blending over
        /// time as Unity does.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);
    }

    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange,
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool isKinematic;
        public float maxAngularVelocity = 7f;
        /// <summary>
        /// Nothing here integrates velocity or angular velocity into the transform, so forces
        /// change these fields but move nothing, unlike Unity's physics step; isKinematic and
        /// maxAngularVelocity are only stored.
        /// </summary>
        [NonSerialized] public Vector3 velocity;
        [NonSerialized] public Vector3 angularVelocity;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        /// <summary>
        /// Moves the transform at once, while Unity's MovePosition moves the body during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;

        public void AddForce(Vector3 force, ForceMode mode) => velocity += Change(force, mode);
        public void AddTorque(Vector3 torque, ForceMode mode) => angularVelocity += Change(torque, mode);

        private Vector3 Change(Vector3 force, ForceMode mode) => mode switch
        {
            ForceMode.Force => force * Time.fixedDeltaTime / mass,
            ForceMode.Acceleration => force * Time.fixedDeltaTime,
            ForceMode.Impulse => force / mass,
            _ => force,
        };
    }

    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        /// <summary>An axis-aligned box around the collider's centre, scaled with its transform.</summary>
        public virtual Bounds bounds
        {
            // Only the centre follows the rotation: the box keeps world axes for its scaled size,
            // while Unity's bounds enclose the rotated box.
            get
            {
                Vector3 scale = transform.lossyScale;
                return new(transform.TransformPoint(center), new(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z)));
            }
        }
    }

    public class BoxCollider : Collider { }

    public class MeshCollider : Collider
    {
        public bool convex;
        public Mesh sharedMesh;

        public override Bounds bounds
        {
            get
            {
                if (sharedMesh == null || sharedMesh.vertices.Length == 0)
                    return base.bounds;
                Vector3[] points = sharedMesh.vertices.Select(transform.TransformPoint).ToArray();
                Vector3 min = new(points.Min(p => p.x), points.Min(p => p.y), points.Min(p => p.z));
                Vector3 max = new(points.Max(p => p.x), points.Max(p => p.y), points.Max(p => p.z));
                return new((min + max) * 0.5f, max - min);
            }
        }
    }

    public class Collision
    {
        public Collision(Collider collider) { this.collider = collider; }

        public Collider collider { get; }
        public Transform transform => collider.transform;
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
        public Vector3 point { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    [Serializable]
    public struct LayerMask
    {
        [SerializeField] private int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int mask) => new() { m_Mask = mask };
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Cast(origin, Vector3.zero, direction, out hitInfo, maxDistance, layerMask);

        /// <summary>A box swept along the direction: the nearest enabled collider on the mask whose bounds it reaches;
        /// colliders it overlaps at the start are not seen.</summary>
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance, int layerMask) =>
            Cast(center, halfExtents, direction, out hitInfo, maxDistance, layerMask);

        /// <summary>
        /// The orientation that BoxCast takes is never passed in here, so a cast box always stays
        /// aligned with the world axes, unlike Unity's BoxCast.
        /// </summary>
        private static bool Cast(Vector3 origin, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (GameObject go in Engine.AllObjects().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0))
            {
                foreach (Collider collider in go.components.OfType<Collider>().Where(c => c.enabled))
                {
                    Bounds b = collider.bounds;
                    b.extents += halfExtents;
                    float? distance = b.IntersectRay(origin, dir);
                    if (distance is float d && d <= maxDistance && d < best)
                    {
                        best = d;
                        hitInfo = new RaycastHit { collider = collider, distance = d, point = origin + dir * d };
                    }
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class Texture : Object { }

    public class RenderTexture : Texture { }

    public class Sprite : Object
    {
        public Rect rect = new(0, 0, 100, 100);
    }

    public class Font : Object { }

    public class Material : Object
    {
        [SerializeField] private List<string> names = new();
        [SerializeField] private List<float> values = new();
        public Texture mainTexture;

        public float GetFloat(string name)
        {
            int i = names.IndexOf(name);
            return i < 0 ? 0f : values[i];
        }

        public void SetFloat(string name, float value)
        {
            int i = names.IndexOf(name);
            if (i < 0)
            {
                names.Add(name);
                values.Add(value);
            }
            else
            {
                values[i] = value;
            }
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = Array.Empty<Vector3>();
        public int[] triangles = Array.Empty<int>();

        public void Clear()
        {
            vertices = Array.Empty<Vector3>();
            triangles = Array.Empty<int>();
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        /// <summary>This filter's own mesh, made on first use.</summary>
        public Mesh mesh
        {
            // Returns the shared mesh itself, so edits reach every filter that shares it; Unity's
            // mesh property gives this filter its own copy of a shared mesh.
            get
            {
                if (sharedMesh == null)
                    sharedMesh = new Mesh { name = name };
                return sharedMesh;
            }
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        public Material sharedMaterial;
        [NonSerialized] private Material instance;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        /// <summary>A copy of the shared material, made on first use, so changes stay with this renderer.</summary>
        public Material material
        {
            get
            {
                if (instance == null)
                    instance = sharedMaterial == null ? new Material() : Object.Instantiate(sharedMaterial);
                return instance;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public bool emitting = true;
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
        [SerializeField] private float rateMultiplier = 1f;
        [NonSerialized] private bool playing = true;

        public bool isPlaying => playing;
        public EmissionModule emission => new(this);

        public void Play() => playing = true;
        public void Stop() => playing = false;

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public float rateOverTimeMultiplier
            {
                get => system.rateMultiplier;
                set => system.rateMultiplier = value;
            }
        }
    }
}
