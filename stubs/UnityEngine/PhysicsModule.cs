// Stand-in for Unity's physics module (not Unity's code): rigidbodies moved by forces in a plain step,
// sphere colliders and sphere casts, written from the calls that the game scripts make.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 linearVelocity;
        public Vector3 angularVelocity;
        public bool useGravity = true;
        public float linearDamping;
        public float angularDamping = 0.05f;
        public float maxAngularVelocity = 7f;
        public RigidbodyInterpolation interpolation;

        [NonSerialized] private Vector3 m_VelocityChange;
        [NonSerialized] private Vector3 m_AngularVelocityChange;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        private Vector3 Change(Vector3 amount, ForceMode mode) => mode switch
        {
            ForceMode.Force => amount / mass * Time.fixedDeltaTime,
            ForceMode.Acceleration => amount * Time.fixedDeltaTime,
            ForceMode.Impulse => amount / mass,
            _ => amount,
        };

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => m_VelocityChange += Change(force, mode);

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) =>
            m_AngularVelocityChange += Change(new Vector3(x, y, z), mode);

        /// <summary>
        /// Moves the body by gravity, forces and damping only: no contacts are solved, so colliders
        /// never stop or push it as Unity's physics does, and interpolation is ignored.
        /// </summary>
        internal void Step(float dt)
        {
            linearVelocity += m_VelocityChange + (useGravity ? Physics.gravity * dt : Vector3.zero);
            angularVelocity += m_AngularVelocityChange;
            m_VelocityChange = m_AngularVelocityChange = Vector3.zero;
            linearVelocity *= Mathf.Max(0f, 1f - dt * linearDamping);
            angularVelocity = Vector3.ClampMagnitude(angularVelocity * Mathf.Max(0f, 1f - dt * angularDamping), maxAngularVelocity);
            position += linearVelocity * dt;
            if (angularVelocity.sqrMagnitude > 0f)
            {
                rotation = Quaternion.FromAngularVelocity(angularVelocity, dt) * rotation;
            }
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider?.attachedRigidbody;
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class LayerMask
    {
        private static readonly string[] s_Layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Destructible" };

        public static int NameToLayer(string layerName) => Array.IndexOf(s_Layers, layerName);
    }

    public static class Physics
    {
        /// <summary>
        /// Fixed and read-only here; Unity's Physics.gravity can be set.
        /// </summary>
        public static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        internal static void Step(float dt)
        {
            foreach (Rigidbody body in StandIn.ActiveComponents<Rigidbody>())
            {
                body.Step(dt);
            }
        }

        /// <summary>
        /// The active sphere colliders on the mask's layers that a sphere swept from origin along
        /// direction touches within maxDistance, nearest first.
        /// </summary>
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results,
            float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            if (float.IsNaN(direction.x + direction.y + direction.z) || direction.sqrMagnitude == 0f)
            {
                return 0;
            }
            direction = direction.normalized;
            // Only sphere colliders are tested, and the hits come sorted nearest first; Unity's
            // NonAlloc casts promise no order.
            var hits = StandIn.ActiveComponents<SphereCollider>()
                .Where(c => (layerMask & (1 << c.gameObject.layer)) != 0)
                .Where(c => !(c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore))
                .Select(c => (collider: c, distance: SweepDistance(origin, direction, c.transform.position, radius + c.radius)))
                .Where(hit => hit.distance <= maxDistance)
                .OrderBy(hit => hit.distance)
                .Take(results.Length)
                .ToArray();
            for (int i = 0; i < hits.Length; i++)
            {
                Vector3 center = hits[i].collider.transform.position;
                // A collider that already overlaps at the start gets distance 0 and a point on its
                // surface, while Unity reports such hits with the zero vector as the point.
                Vector3 toSphere = (origin + direction * hits[i].distance - center).normalized;
                results[i] = new RaycastHit
                {
                    collider = hits[i].collider,
                    distance = hits[i].distance,
                    point = center + toSphere * hits[i].collider.radius,
                };
            }
            return hits.Length;
        }

        /// <summary> Where along the ray the point first comes within reach of center; 0 when it starts there. </summary>
        private static float SweepDistance(Vector3 origin, Vector3 direction, Vector3 center, float reach)
        {
            Vector3 offset = origin - center;
            float c = offset.sqrMagnitude - reach * reach;
            if (c <= 0f)
            {
                return 0f;
            }
            float b = Vector3.Dot(offset, direction);
            float discriminant = b * b - c;
            return b > 0f || discriminant < 0f ? float.PositiveInfinity : -b - MathF.Sqrt(discriminant);
        }
    }
}
