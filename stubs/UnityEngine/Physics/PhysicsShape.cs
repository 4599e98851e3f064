// Stand-in for the engine's collision geometry (internal): a world-space convex piece (segment with radius = sphere/capsule,
// oriented box, triangle), its raycast and its overlap test (closest points, else separating axes).
namespace UnityEngine
{
    internal class PhysicsShape
    {
        public int kind, tri = -1; // kind 0: segment p0-p1 with radius r, 1: box c/ax/h, 2: triangle p0 p1 p2 (normal ax[0])
        public Vector3 c, p0, p1, p2, h, min, max;
        public Vector3[] ax, verts, faces, edges;
        public float r;
        static readonly Vector3[] s_none = new Vector3[0];

        PhysicsShape(int a_kind, Vector3 a_center, Vector3[] a_verts, Vector3[] a_faces, Vector3[] a_edges, float a_radius)
        {
            kind = a_kind; c = a_center; verts = a_verts; faces = a_faces; edges = a_edges; r = a_radius;
            min = max = a_verts[0];
            foreach (Vector3 v in a_verts) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            min -= Vector3.one * r; max += Vector3.one * r;
        }

        internal static PhysicsShape round(Vector3 a_a, Vector3 a_b, float a_radius)
        {
            return new PhysicsShape(0, (a_a + a_b) * 0.5f, new[] { a_a, a_b }, s_none, a_a == a_b ? s_none : new[] { a_b - a_a }, a_radius) { p0 = a_a, p1 = a_b };
        }

        internal static PhysicsShape box(Vector3 a_center, Quaternion a_rotation, Vector3 a_half)
        {
            Vector3[] ax = { a_rotation * Vector3.right, a_rotation * Vector3.up, a_rotation * Vector3.forward }, v = new Vector3[8];
            for (int i = 0; i < 8; i++)
                v[i] = a_center + ax[0] * ((i & 1) != 0 ? a_half.x : -a_half.x) + ax[1] * ((i & 2) != 0 ? a_half.y : -a_half.y) + ax[2] * ((i & 4) != 0 ? a_half.z : -a_half.z);
            return new PhysicsShape(1, a_center, v, ax, ax, 0f) { ax = ax, h = a_half };
        }

        internal static PhysicsShape triangle(Vector3 a_a, Vector3 a_b, Vector3 a_c, int a_index)
        {
            Vector3 n = Vector3.Cross(a_b - a_a, a_c - a_a);
            if (n.sqrMagnitude < 1e-12f) return null;
            n = n.normalized;
            return new PhysicsShape(2, (a_a + a_b + a_c) / 3f, new[] { a_a, a_b, a_c }, new[] { n }, new[] { a_b - a_a, a_c - a_b, a_a - a_c }, 0f)
                { p0 = a_a, p1 = a_b, p2 = a_c, ax = new[] { n }, tri = a_index };
        }

        static Vector3 seg(Vector3 a_p, Vector3 a_a, Vector3 a_b)
        {
            Vector3 ab = a_b - a_a;
            float l = ab.sqrMagnitude;
            return l < 1e-12f ? a_a : a_a + ab * Mathf.Clamp01(Vector3.Dot(a_p - a_a, ab) / l);
        }

        internal Vector3 closest(Vector3 a_p)
        {
            if (kind == 0) return seg(a_p, p0, p1);
            if (kind == 1)
            {
                Vector3 d = a_p - c, q = c;
                for (int i = 0; i < 3; i++) q += ax[i] * Mathf.Clamp(Vector3.Dot(d, ax[i]), -h[i], h[i]);
                return q;
            }
            Vector3 n = ax[0], p = a_p - n * Vector3.Dot(a_p - p0, n);
            if (Vector3.Dot(Vector3.Cross(p1 - p0, p - p0), n) >= 0f && Vector3.Dot(Vector3.Cross(p2 - p1, p - p1), n) >= 0f && Vector3.Dot(Vector3.Cross(p0 - p2, p - p2), n) >= 0f)
                return p;
            Vector3 best = seg(a_p, p0, p1), e = seg(a_p, p1, p2);
            if ((e - a_p).sqrMagnitude < (best - a_p).sqrMagnitude) best = e;
            e = seg(a_p, p2, p0);
            return (e - a_p).sqrMagnitude < (best - a_p).sqrMagnitude ? e : best;
        }

        float sphereHit(Vector3 a_o, Vector3 a_d, Vector3 a_center)
        {
            Vector3 m = a_o - a_center;
            float b = Vector3.Dot(m, a_d), disc = b * b - (m.sqrMagnitude - r * r);
            if (disc < 0f) return float.PositiveInfinity;
            float t = -b - Mathf.Sqrt(disc);
            return t >= 0f ? t : float.PositiveInfinity;
        }

        // a_d is a unit direction; false when the ray starts inside (as Unity's raycasts ignore such colliders)
        internal bool raycast(Vector3 a_o, Vector3 a_d, out float a_t, out Vector3 a_normal, out Vector3 a_bary)
        {
            a_t = float.PositiveInfinity; a_normal = a_bary = Vector3.zero;
            if (kind == 0)
            {
                if ((a_o - seg(a_o, p0, p1)).sqrMagnitude <= r * r) return false;
                a_t = Mathf.Min(sphereHit(a_o, a_d, p0), sphereHit(a_o, a_d, p1));
                Vector3 ab = p1 - p0;
                float len = ab.magnitude;
                if (len > 1e-6f)
                {
                    Vector3 u = ab / len, m = a_o - p0, md = m - u * Vector3.Dot(m, u), dd = a_d - u * Vector3.Dot(a_d, u);
                    float a = dd.sqrMagnitude, b = Vector3.Dot(md, dd), disc = b * b - a * (md.sqrMagnitude - r * r);
                    if (a > 1e-12f && disc >= 0f)
                    {
                        float t = (-b - Mathf.Sqrt(disc)) / a, s = Vector3.Dot(m + a_d * t, u);
                        if (t >= 0f && s >= 0f && s <= len && t < a_t) a_t = t;
                    }
                }
                if (float.IsPositiveInfinity(a_t)) return false;
                Vector3 p = a_o + a_d * a_t;
                a_normal = (p - seg(p, p0, p1)).normalized;
                return true;
            }
            if (kind == 1)
            {
                float lo = float.NegativeInfinity, hi = float.PositiveInfinity, sign = 1f;
                int axis = 0;
                for (int i = 0; i < 3; i++)
                {
                    float ol = Vector3.Dot(a_o - c, ax[i]), dl = Vector3.Dot(a_d, ax[i]);
                    if (Mathf.Abs(dl) < 1e-9f) { if (Mathf.Abs(ol) > h[i]) return false; continue; }
                    float t1 = (-h[i] - ol) / dl, t2 = (h[i] - ol) / dl, s = -1f;
                    if (t1 > t2) { float x = t1; t1 = t2; t2 = x; s = 1f; }
                    if (t1 > lo) { lo = t1; axis = i; sign = s; }
                    hi = Mathf.Min(hi, t2);
                    if (lo > hi) return false;
                }
                if (lo < 0f) return false;
                a_t = lo; a_normal = ax[axis] * sign;
                return true;
            }
            Vector3 e1 = p1 - p0, e2 = p2 - p0, pv = Vector3.Cross(a_d, e2), tv = a_o - p0, qv = Vector3.Cross(tv, e1);
            float det = Vector3.Dot(e1, pv);
            if (Mathf.Abs(det) < 1e-12f) return false;
            float uu = Vector3.Dot(tv, pv) / det, vv = Vector3.Dot(a_d, qv) / det;
            a_t = Vector3.Dot(e2, qv) / det;
            if (uu < 0f || vv < 0f || uu + vv > 1f || a_t < 0f) return false;
            a_normal = Vector3.Dot(ax[0], a_d) > 0f ? -ax[0] : ax[0];
            a_bary = new Vector3(1f - uu - vv, uu, vv);
            return true;
        }

        void project(Vector3 a_axis, out float a_lo, out float a_hi)
        {
            a_lo = float.PositiveInfinity; a_hi = float.NegativeInfinity;
            foreach (Vector3 v in verts) { float d = Vector3.Dot(v, a_axis); a_lo = Mathf.Min(a_lo, d); a_hi = Mathf.Max(a_hi, d); }
            a_lo -= r; a_hi += r;
        }

        // a_normal points from b to a; a_depth is how far a must move along it to part
        internal static bool overlap(PhysicsShape a, PhysicsShape b, out Vector3 a_normal, out float a_depth, out Vector3 a_point)
        {
            a_normal = a_point = Vector3.zero; a_depth = 0f;
            if (a.min.x > b.max.x || b.min.x > a.max.x || a.min.y > b.max.y || b.min.y > a.max.y || a.min.z > b.max.z || b.min.z > a.max.z)
                return false;
            Vector3 pa = a.c, pb = b.closest(pa);
            for (int i = 0; i < 32; i++)
            {
                Vector3 na = a.closest(pb);
                bool done = (na - pa).sqrMagnitude < 1e-12f;
                pa = na; pb = b.closest(pa);
                if (done) break;
            }
            float d = (pa - pb).magnitude, rs = a.r + b.r;
            a_point = pb;
            if (rs > 0f)
            {
                if (d > rs) return false;
                if (d > 1e-4f)
                {
                    a_normal = (pa - pb) / d; a_depth = rs - d; a_point = pb + a_normal * b.r;
                    return true;
                }
            }
            // cores intersect (or two flat shapes): separating axis test, smallest overlap wins
            float best = float.PositiveInfinity;
            int n = a.faces.Length + b.faces.Length + a.edges.Length * b.edges.Length;
            for (int i = 0; i < n; i++)
            {
                Vector3 axis = i < a.faces.Length ? a.faces[i] : i < a.faces.Length + b.faces.Length ? b.faces[i - a.faces.Length]
                    : Vector3.Cross(a.edges[(i - a.faces.Length - b.faces.Length) / b.edges.Length], b.edges[(i - a.faces.Length - b.faces.Length) % b.edges.Length]);
                float l = axis.sqrMagnitude;
                if (l < 1e-10f) continue;
                axis /= Mathf.Sqrt(l);
                float alo, ahi, blo, bhi;
                a.project(axis, out alo, out ahi);
                b.project(axis, out blo, out bhi);
                float up = bhi - alo, down = ahi - blo;
                if (up <= 0f || down <= 0f) return false;
                if (up < best) { best = up; a_normal = axis; }
                if (down < best) { best = down; a_normal = -axis; }
            }
            if (float.IsPositiveInfinity(best))
            {
                a_normal = (a.c - b.c).sqrMagnitude > 1e-12f ? (a.c - b.c).normalized : Vector3.up;
                best = rs;
            }
            a_depth = best;
            return true;
        }
    }
}
