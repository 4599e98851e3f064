// Stand-in for UnityEngine.Collider, SphereCollider, BoxCollider, CapsuleCollider and MeshCollider (Unity 4), written from the
// game's callers: each collider gives its world-space shapes (PhysicsShape) to Physics.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        /// <summary>
        /// Nothing here reads material, so friction and bounciness never change how contacts
        /// respond, unlike Unity, where a PhysicMaterial shapes the contact response.
        /// </summary>
        public PhysicMaterial material;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                List<PhysicsShape> s = shapes();
                if (s.Count == 0) return new Bounds(transform.position, Vector3.zero);
                Vector3 min = s[0].min, max = s[0].max;
                foreach (PhysicsShape p in s) { min = Vector3.Min(min, p.min); max = Vector3.Max(max, p.max); }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public bool Raycast(Ray a_ray, out RaycastHit a_hit, float a_distance)
        {
            return Physics.castCollider(this, shapes(), a_ray.origin, a_ray.direction.normalized, a_distance, out a_hit);
        }

        internal virtual List<PhysicsShape> shapes() { return new List<PhysicsShape>(); }

        internal bool valid { get { return this != null && enabled && gameObject.activeInHierarchy; } }

        internal Vector3 scale
        {
            get { Vector3 s = transform.lossyScale; return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;

        internal override List<PhysicsShape> shapes()
        {
            Vector3 s = scale, c = transform.TransformPoint(center);
            return new List<PhysicsShape> { PhysicsShape.round(c, c, radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z))) };
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one, center;

        internal override List<PhysicsShape> shapes()
        {
            return new List<PhysicsShape> { PhysicsShape.box(transform.TransformPoint(center), transform.rotation, Vector3.Scale(size, scale) * 0.5f) };
        }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f, height = 2f;
        /// <summary>
        /// direction and center are internal here, while Unity's CapsuleCollider makes both public.
        /// </summary>
        internal int direction = 1;
        internal Vector3 center;

        internal override List<PhysicsShape> shapes()
        {
            Vector3 s = scale, axis = Vector3.zero;
            axis[direction] = 1f;
            float r = radius * Mathf.Max(s[(direction + 1) % 3], s[(direction + 2) % 3]);
            Vector3 half = transform.rotation * axis * Mathf.Max(0f, height * s[direction] * 0.5f - r), c = transform.TransformPoint(center);
            return new List<PhysicsShape> { PhysicsShape.round(c - half, c + half, r) };
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override List<PhysicsShape> shapes()
        {
            List<PhysicsShape> l = new List<PhysicsShape>();
            if (sharedMesh == null) return l;
            Vector3[] v = sharedMesh.vertices;
            int[] t = sharedMesh.triangles;
            if (t.Length < 3)
            {
                Bounds b = sharedMesh.bounds;
                if (v.Length > 0) l.Add(PhysicsShape.box(transform.TransformPoint(b.center), transform.rotation, Vector3.Scale(b.extents, scale)));
                return l;
            }
            Vector3[] w = new Vector3[v.Length];
            for (int i = 0; i < v.Length; i++) w[i] = transform.TransformPoint(v[i]);
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                PhysicsShape s = PhysicsShape.triangle(w[t[i]], w[t[i + 1]], w[t[i + 2]], i / 3);
                if (s != null) l.Add(s);
            }
            return l;
        }
    }
}
