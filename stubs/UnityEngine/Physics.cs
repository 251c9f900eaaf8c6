// Stand-in for the engine's physics: rigidbodies, box-shaped colliders, contacts, triggers and raycasts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    /// <summary>
    /// This class has no members here and the material field of colliders is never read, so
    /// friction and bounciness have no effect, unlike Unity.
    /// </summary>
    public class PhysicMaterial : Object
    {
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        [NonSerialized] Vector3 velocityChange;
        [NonSerialized] Vector3 angularChange;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        /// <summary>
        /// The body is empty here because bodies in this stub never sleep, whereas Unity wakes a
        /// sleeping body.
        /// </summary>
        public void WakeUp()
        {
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    velocityChange += force * (Time.fixedDeltaTime / mass);
                    break;
                case ForceMode.Acceleration:
                    velocityChange += force * Time.fixedDeltaTime;
                    break;
                case ForceMode.Impulse:
                    velocityChange += force / mass;
                    break;
                default:
                    velocityChange += force;
                    break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.rotation * force, mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            Vector3 torque = Vector3.Cross(position - transform.position, force);
            // Torque is divided by mass instead of by the inertia tensor, and every mode other
            // than Force divides by mass with no time step, so the spin differs from Unity's.
            angularChange += mode == ForceMode.Force ? torque * (Time.fixedDeltaTime / mass) : torque / mass;
        }

        static Vector3 Free(Vector3 v, RigidbodyConstraints c, RigidbodyConstraints x, RigidbodyConstraints y, RigidbodyConstraints z)
        {
            return new Vector3((c & x) != 0 ? 0f : v.x, (c & y) != 0 ? 0f : v.y, (c & z) != 0 ? 0f : v.z);
        }

        internal void Integrate(float dt)
        {
            if (isKinematic)
            {
                velocityChange = angularChange = Vector3.zero;
                return;
            }
            velocity += velocityChange + (useGravity ? Physics.gravity * dt : Vector3.zero);
            angularVelocity += angularChange;
            velocityChange = angularChange = Vector3.zero;
            velocity *= Mathf.Clamp01(1f - drag * dt);
            angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
            velocity = Free(velocity, constraints, RigidbodyConstraints.FreezePositionX, RigidbodyConstraints.FreezePositionY, RigidbodyConstraints.FreezePositionZ);
            angularVelocity = Free(angularVelocity, constraints, RigidbodyConstraints.FreezeRotationX, RigidbodyConstraints.FreezeRotationY, RigidbodyConstraints.FreezeRotationZ);
            transform.position += velocity * dt;
            if (angularVelocity.sqrMagnitude > 0f)
            {
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity.normalized) * transform.rotation;
            }
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        internal abstract Vector3 LocalCenter { get; }
        internal abstract Vector3 LocalSize { get; }

        public Bounds bounds
        {
            get
            {
                Vector3 half = Vector3.Scale(LocalSize, transform.lossyScale) * 0.5f;
                half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
                Quaternion r = transform.rotation;
                Vector3 ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
                Vector3 extents = new Vector3(
                    Mathf.Abs(ax.x) * half.x + Mathf.Abs(ay.x) * half.y + Mathf.Abs(az.x) * half.z,
                    Mathf.Abs(ax.y) * half.x + Mathf.Abs(ay.y) * half.y + Mathf.Abs(az.y) * half.z,
                    Mathf.Abs(ax.z) * half.x + Mathf.Abs(ay.z) * half.y + Mathf.Abs(az.z) * half.z);
                return new Bounds(transform.TransformPoint(LocalCenter), extents * 2f);
            }
        }

        internal bool Usable
        {
            get { return enabled && !destroyed && gameObject.Live && gameObject.activeInHierarchy; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Vector3 LocalCenter
        {
            get { return center; }
        }

        internal override Vector3 LocalSize
        {
            get { return size; }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Vector3 LocalCenter
        {
            get { return center; }
        }

        internal override Vector3 LocalSize
        {
            get { return Vector3.one * (radius * 2f); }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override Vector3 LocalCenter
        {
            get { return center; }
        }

        internal override Vector3 LocalSize
        {
            get
            {
                Vector3 size = Vector3.one * (radius * 2f);
                size[direction] = Mathf.Max(height, radius * 2f);
                return size;
            }
        }
    }

    public class MeshCollider : Collider
    {
        /// <summary>
        /// The mesh is ignored: every mesh collider acts as a unit cube around its transform,
        /// whereas Unity uses the mesh's shape.
        /// </summary>
        public Mesh sharedMesh;

        internal override Vector3 LocalCenter
        {
            get { return Vector3.zero; }
        }

        internal override Vector3 LocalSize
        {
            get { return Vector3.one; }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public int triangleIndex;

        public Rigidbody rigidbody
        {
            get { return collider.attachedRigidbody; }
        }

        public Transform transform
        {
            get { return rigidbody ? rigidbody.transform : collider.transform; }
        }
    }

    public class Collision
    {
        public Collider collider;

        public Rigidbody rigidbody
        {
            get { return collider.attachedRigidbody; }
        }

        public Transform transform
        {
            get { return rigidbody ? rigidbody.transform : collider.transform; }
        }

        public GameObject gameObject
        {
            get { return transform.gameObject; }
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public const int DefaultRaycastLayers = ~(1 << 2);
        const float ContactGap = 0.02f;
        static HashSet<(Collider, Collider)> triggerPairs = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> contactPairs = new HashSet<(Collider, Collider)>();

        internal static void Reset()
        {
            gravity = new Vector3(0f, -9.81f, 0f);
            triggerPairs.Clear();
            contactPairs.Clear();
        }

        static List<Collider> Colliders()
        {
            List<Collider> all = new List<Collider>();
            foreach (GameObject go in Engine.objects)
            {
                foreach (Component c in go.components)
                {
                    if (c is Collider collider && collider.Usable)
                    {
                        all.Add(collider);
                    }
                }
            }
            return all;
        }

        static bool Overlap(Bounds a, Bounds b, float gap)
        {
            for (int i = 0; i < 3; i++)
            {
                if (a.max[i] + gap <= b.min[i] || b.max[i] + gap <= a.min[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Contacts, triggers and raycasts all use each collider's world-aligned bounds, so
        /// spheres, capsules and rotated boxes act as their bounding boxes here, unlike Unity's
        /// exact shapes.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                body.Integrate(dt);
            }
            List<Collider> colliders = Colliders();
            Rigidbody[] bodies = colliders.ConvertAll(c => c.attachedRigidbody).ToArray();
            Bounds[] boxes = colliders.ConvertAll(c => c.bounds).ToArray();
            HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
            HashSet<(Collider, Collider)> triggers = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if ((!ra && !rb) || ra == rb)
                    {
                        continue;
                    }
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (Overlap(boxes[i], boxes[j], 0f))
                        {
                            triggers.Add((a, b));
                        }
                    }
                    else if (Solve(ra, ref boxes[i], rb, ref boxes[j]) | Solve(rb, ref boxes[j], ra, ref boxes[i]))
                    {
                        contacts.Add((a, b));
                    }
                }
            }
            contactPairs = Report(contactPairs, contacts, "OnCollision", true);
            triggerPairs = Report(triggerPairs, triggers, "OnTrigger", false);
        }

        // Pushes a moving body out of a solid collider along the shallowest axis and stops its speed into it.
        static bool Solve(Rigidbody ra, ref Bounds ba, Rigidbody rb, ref Bounds bb)
        {
            if (!ra || ra.isKinematic)
            {
                return false;
            }
            if (!Overlap(ba, bb, -0.0001f))
            {
                return Overlap(ba, bb, ContactGap);
            }
            int axis = 0;
            float push = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float up = bb.max[i] - ba.min[i], down = ba.max[i] - bb.min[i];
                if (Mathf.Min(up, down) < Mathf.Abs(push))
                {
                    axis = i;
                    push = up < down ? up : -down;
                }
            }
            Vector3 normal = Vector3.zero;
            normal[axis] = Mathf.Sign(push);
            Vector3 move = normal * Mathf.Abs(rb && !rb.isKinematic ? push * 0.5f : push);
            ra.transform.position += move;
            ba.center += move;
            if (Vector3.Dot(ra.velocity, normal) < 0f)
            {
                ra.velocity -= normal * Vector3.Dot(ra.velocity, normal);
            }
            return true;
        }

        static HashSet<(Collider, Collider)> Report(HashSet<(Collider, Collider)> before, HashSet<(Collider, Collider)> now, string prefix, bool collision)
        {
            foreach ((Collider, Collider) pair in now)
            {
                Notify(pair, prefix + (before.Contains(pair) ? "Stay" : "Enter"), collision);
            }
            foreach ((Collider, Collider) pair in before)
            {
                if (!now.Contains(pair) && pair.Item1.Usable && pair.Item2.Usable)
                {
                    Notify(pair, prefix + "Exit", collision);
                }
            }
            return now;
        }

        static void Notify((Collider a, Collider b) pair, string message, bool collision)
        {
            Deliver(pair.a, pair.b, message, collision);
            Deliver(pair.b, pair.a, message, collision);
        }

        static void Deliver(Collider self, Collider other, string message, bool collision)
        {
            Rigidbody body = self.attachedRigidbody;
            if (collision)
            {
                (body ? body.gameObject : self.gameObject).SendMessage(message, new Collision { collider = other });
                return;
            }
            self.gameObject.SendMessage(message, other);
            if (body && body.gameObject != self.gameObject)
            {
                body.gameObject.SendMessage(message, other);
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            hitInfo.distance = float.PositiveInfinity;
            Vector3 dir = direction.normalized;
            foreach (Collider collider in Colliders())
            {
                // Triggers are always skipped here, whereas Unity's raycasts hit triggers by
                // default.
                if (collider.isTrigger || (layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                Bounds box = collider.bounds;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                int axis = -1;
                bool missed = false;
                for (int i = 0; i < 3 && !missed; i++)
                {
                    if (Mathf.Abs(dir[i]) < 1e-8f)
                    {
                        missed = origin[i] < box.min[i] || origin[i] > box.max[i];
                        continue;
                    }
                    float t1 = (box.min[i] - origin[i]) / dir[i], t2 = (box.max[i] - origin[i]) / dir[i];
                    if (Mathf.Min(t1, t2) > near)
                    {
                        near = Mathf.Min(t1, t2);
                        axis = i;
                    }
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                }
                if (missed || axis < 0 || near < 0f || near > far || near > maxDistance || near >= hitInfo.distance)
                {
                    continue;
                }
                Vector3 normal = Vector3.zero;
                normal[axis] = -Mathf.Sign(dir[axis]);
                // triangleIndex is 0 for any mesh collider here, rather than the actual triangle
                // that Unity reports.
                hitInfo = new RaycastHit { point = origin + dir * near, normal = normal, distance = near, collider = collider, triangleIndex = collider is MeshCollider ? 0 : -1 };
            }
            return hitInfo.collider != null;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(origin, direction, out RaycastHit hit, maxDistance, layerMask);
        }
    }
}
