// Stand-in for the Unity engine (UnityEngine): Physics, Rigidbody, Collider (box, sphere, capsule),
// RaycastHit, ForceMode and RigidbodyConstraints. There is no simulation: bodies hold their values,
// forces change velocity, queries test the shapes of the enabled colliders that exist (none, unless
// something adds them), and the frame loop sends OnTriggerEnter/OnTriggerExit to the behaviours of a
// trigger collider as other colliders come to overlap its bounds and leave them.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        static Vector3 _gravity = new Vector3(0f, -9.81f, 0f);

        /// <summary>
        /// Held only: no line here reads it, and no body reads useGravity either, so nothing falls.
        /// Unity adds this acceleration each physics step to every non-kinematic body that uses
        /// gravity.
        /// </summary>
        public static Vector3 gravity { get { return _gravity; } set { _gravity = value; } }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (var hit in Cast(ray, 0f, maxDistance, layerMask))
            {
                if (!found || hit.distance < hitInfo.distance)
                    hitInfo = hit;
                found = true;
            }
            return found;
        }

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask)
        {
            int count = 0;
            foreach (var hit in Cast(new Ray(origin, direction), 0f, maxDistance, layerMask))
            {
                if (count == results.Length)
                    break;
                results[count++] = hit;
            }
            return count;
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (var hit in Cast(new Ray(origin, direction), radius, maxDistance, layerMask))
            {
                if (!found || hit.distance < hitInfo.distance)
                    hitInfo = hit;
                found = true;
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var found = new List<Collider>();
            foreach (var collider in Colliders(layerMask))
            {
                if (collider.SqrDistance(position) <= radius * radius)
                    found.Add(collider);
            }
            return found.ToArray();
        }

        static readonly List<KeyValuePair<Collider, Collider>> _touching = new List<KeyValuePair<Collider, Collider>>();

        // Run by the frame loop after FixedUpdate: a collider that comes to overlap a trigger's bounds
        // gives the trigger's behaviours OnTriggerEnter, one that leaves them OnTriggerExit; a pair
        // ends without a message when either collider is disabled, inactive or destroyed.
        internal static void SendTriggerMessages()
        {
            var colliders = new List<Collider>(Colliders(~0));
            var touching = new List<KeyValuePair<Collider, Collider>>();
            foreach (var trigger in colliders)
            {
                if (!trigger.isTrigger)
                    continue;
                foreach (var other in colliders)
                {
                    // Overlap is judged on world bounds alone, between a trigger and a non-trigger
                    // on another object, and neither needs a Rigidbody. Unity tests the true
                    // shapes and sends trigger messages only when one of the pair has a Rigidbody.
                    if (other.isTrigger || other.gameObject == trigger.gameObject || !trigger.bounds.Intersects(other.bounds))
                        continue;
                    var pair = new KeyValuePair<Collider, Collider>(trigger, other);
                    touching.Add(pair);
                    // Only the trigger's object is told, once on entering. Unity also sends
                    // OnTriggerEnter to the other collider's object, and sends OnTriggerStay each
                    // step while they overlap, which this stub never does.
                    if (!_touching.Contains(pair))
                        trigger.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
                }
            }
            foreach (var pair in _touching)
            {
                if (!touching.Contains(pair) && colliders.Contains(pair.Key) && colliders.Contains(pair.Value))
                    pair.Key.gameObject.SendMessage("OnTriggerExit", pair.Value, SendMessageOptions.DontRequireReceiver);
            }
            _touching.Clear();
            _touching.AddRange(touching);
        }

        internal static void ClearTriggerPairs()
        {
            _touching.Clear();
        }

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (var collider in Object.FindObjectsOfType<Collider>())
            {
                if (collider.enabled && collider.gameObject.activeInHierarchy && (layerMask & (1 << collider.gameObject.layer)) != 0)
                    yield return collider;
            }
        }

        static IEnumerable<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int layerMask)
        {
            foreach (var collider in Colliders(layerMask))
            {
                RaycastHit hit;
                if (collider.Cast(ray, radius, maxDistance, out hit))
                    yield return hit;
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public class Collider : Component
    {
        bool _enabled = true;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }

        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // The plain collider has no shape of its own: its bounds are a point at its position.
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(ray, 0f, maxDistance, out hitInfo);
        }

        internal virtual float SqrDistance(Vector3 point)
        {
            return bounds.SqrDistance(point);
        }

        internal virtual bool Cast(Ray ray, float radius, float maxDistance, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            // Shapes without their own Cast, boxes and capsules included, are hit on their
            // world-axis-aligned bounds, grown by the cast radius on every side. So a turned box
            // or a capsule's rounded ends can be hit where Unity, which tests the true shape,
            // misses. The normal points along the axis on which the hit lies farthest from the
            // centre.
            Bounds box = bounds;
            box.Expand(radius * 2f);
            // As in the engine, a ray that starts inside a collider does not hit it.
            float distance;
            if (box.Contains(ray.origin) || !box.IntersectRay(ray, out distance) || distance > maxDistance)
                return false;
            Vector3 point = ray.GetPoint(distance);
            Vector3 fromCenter = point - box.center;
            Vector3 normal = Mathf.Abs(fromCenter.x) >= Mathf.Abs(fromCenter.y) && Mathf.Abs(fromCenter.x) >= Mathf.Abs(fromCenter.z)
                ? new Vector3(Mathf.Sign(fromCenter.x), 0f, 0f)
                : Mathf.Abs(fromCenter.y) >= Mathf.Abs(fromCenter.z) ? new Vector3(0f, Mathf.Sign(fromCenter.y), 0f) : new Vector3(0f, 0f, Mathf.Sign(fromCenter.z));
            hitInfo.point = point;
            hitInfo.normal = normal;
            hitInfo.distance = distance;
            hitInfo.collider = this;
            return true;
        }

        // The largest axis of the object's scale, as the engine scales a sphere's or capsule's radius.
        internal float MaxScale()
        {
            Vector3 scale = transform.lossyScale;
            return Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
        }
    }

    // A box in the object's space; its world bounds hold the turned and scaled box.
    public class BoxCollider : Collider
    {
        Vector3 _size = Vector3.one;

        public Vector3 center { get; set; }
        public Vector3 size { get { return _size; } set { _size = value; } }

        public override Bounds bounds
        {
            get
            {
                var world = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int corner = 0; corner < 8; corner++)
                {
                    var local = new Vector3((corner & 1) == 0 ? -0.5f : 0.5f, (corner & 2) == 0 ? -0.5f : 0.5f, (corner & 4) == 0 ? -0.5f : 0.5f);
                    world.Encapsulate(transform.TransformPoint(center + Vector3.Scale(local, _size)));
                }
                return world;
            }
        }
    }

    public class SphereCollider : Collider
    {
        float _radius = 0.5f;

        public Vector3 center { get; set; }
        public float radius { get { return _radius; } set { _radius = value; } }

        Vector3 worldCenter { get { return transform.TransformPoint(center); } }
        float worldRadius { get { return _radius * MaxScale(); } }

        public override Bounds bounds
        {
            get { return new Bounds(worldCenter, Vector3.one * (worldRadius * 2f)); }
        }

        internal override float SqrDistance(Vector3 point)
        {
            float distance = Mathf.Max(0f, (point - worldCenter).magnitude - worldRadius);
            return distance * distance;
        }

        internal override bool Cast(Ray ray, float radius, float maxDistance, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            Vector3 toCenter = worldCenter - ray.origin;
            float reach = worldRadius + radius;
            float along = Vector3.Dot(toCenter, ray.direction);
            float sqrMiss = toCenter.sqrMagnitude - along * along;
            if (sqrMiss > reach * reach)
                return false;
            if (toCenter.sqrMagnitude <= reach * reach)
                return false;
            float distance = along - Mathf.Sqrt(reach * reach - sqrMiss);
            if (distance < 0f || distance > maxDistance)
                return false;
            Vector3 point = ray.GetPoint(distance);
            hitInfo.normal = (point - worldCenter).normalized;
            hitInfo.point = point - hitInfo.normal * radius;
            hitInfo.distance = distance;
            hitInfo.collider = this;
            return true;
        }
    }

    // A capsule along the object's X, Y or Z axis (direction 0, 1 or 2); rays test its bounds.
    public class CapsuleCollider : Collider
    {
        float _radius = 0.5f;
        float _height = 2f;
        int _direction = 1;

        public Vector3 center { get; set; }
        public float radius { get { return _radius; } set { _radius = value; } }
        public float height { get { return _height; } set { _height = value; } }
        public int direction { get { return _direction; } set { _direction = value; } }

        /// <summary>
        /// All three scale axes count here, while Unity scales a capsule's radius by the larger of
        /// the two axes across its direction only. So an object stretched along the capsule gets a
        /// wider capsule here than in Unity.
        /// </summary>
        float worldRadius { get { return _radius * MaxScale(); } }

        void Ends(out Vector3 bottom, out Vector3 top)
        {
            var axis = Vector3.zero;
            axis[_direction] = Mathf.Max(0f, _height * 0.5f - _radius);
            Vector3 middle = transform.TransformPoint(center);
            Vector3 half = transform.TransformPoint(center + axis) - middle;
            bottom = middle - half;
            top = middle + half;
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 bottom, top;
                Ends(out bottom, out top);
                var world = new Bounds(bottom, Vector3.one * (worldRadius * 2f));
                world.Encapsulate(new Bounds(top, Vector3.one * (worldRadius * 2f)));
                return world;
            }
        }

        internal override float SqrDistance(Vector3 point)
        {
            Vector3 bottom, top;
            Ends(out bottom, out top);
            Vector3 axis = top - bottom;
            float along = axis.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(point - bottom, axis) / axis.sqrMagnitude) : 0f;
            float distance = Mathf.Max(0f, (point - (bottom + axis * along)).magnitude - worldRadius);
            return distance * distance;
        }
    }

    public class Rigidbody : Component
    {
        float _mass = 1f;
        bool _useGravity = true;

        public Vector3 velocity { get; set; }
        public Vector3 centerOfMass { get; set; }
        public float mass { get { return _mass; } set { _mass = value; } }
        public bool useGravity { get { return _useGravity; } set { _useGravity = value; } }
        public bool isKinematic { get; set; }
        /// <summary>
        /// Stored only and never applied, while Unity freezes the chosen rotation axes.
        /// </summary>
        public RigidbodyConstraints constraints { get; set; }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void MovePosition(Vector3 position)
        {
            // Moves the transform at once; Unity, for a body it simulates, applies the move during
            // the next physics step.
            transform.position = position;
        }

        public void MoveRotation(Quaternion rot)
        {
            transform.rotation = rot;
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic)
                return;
            switch (mode)
            {
                case ForceMode.Force:
                    velocity += force / _mass * Time.fixedDeltaTime;
                    break;
                case ForceMode.Acceleration:
                    velocity += force * Time.fixedDeltaTime;
                    break;
                case ForceMode.Impulse:
                    velocity += force / _mass;
                    break;
                case ForceMode.VelocityChange:
                    velocity += force;
                    break;
            }
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            // The position is ignored, so only velocity changes; Unity also adds the torque that a
            // force off the centre of mass gives.
            AddForce(force, mode);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 center = transform.position;
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 away = center - from;
            float distance = (center - explosionPosition).magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
                return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce(away.normalized * explosionForce * falloff, mode);
        }

        public void Sleep()
        {
            velocity = Vector3.zero;
        }
    }

    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112
    }
}
