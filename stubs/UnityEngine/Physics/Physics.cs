// Stand-in for the Unity engine (UnityEngine): Physics, Rigidbody, Collider, RaycastHit, ForceMode and
// RigidbodyConstraints. There is no simulation: bodies hold their values, forces change velocity, and
// queries test the bounds of the enabled colliders that exist (none, unless something adds them).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        static Vector3 _gravity = new Vector3(0f, -9.81f, 0f);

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
                if (collider.bounds.SqrDistance(position) <= radius * radius)
                    found.Add(collider);
            }
            return found.ToArray();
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

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // The plain collider has no shape of its own: its bounds are a point at its position.
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(ray, 0f, maxDistance, out hitInfo);
        }

        internal bool Cast(Ray ray, float radius, float maxDistance, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            Bounds box = bounds;
            box.Expand(radius * 2f);
            float distance;
            if (!box.IntersectRay(ray, out distance) || distance > maxDistance)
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
