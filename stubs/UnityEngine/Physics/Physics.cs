// Stand-in for UnityEngine.Physics (Unity 4), written from the game's callers: queries over the colliders' shapes and the
// per-frame step (simulate) that integrates rigidbodies, parts overlapping colliders and sends the trigger/collision messages.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        internal const int DefaultRaycastLayers = ~4, AllLayers = -1;
        static readonly HashSet<(Collider, Collider)> s_ignored = new HashSet<(Collider, Collider)>();
        static readonly bool[,] s_ignoredLayers = new bool[32, 32];
        static Dictionary<(Collider, Collider), bool> s_contacts = new Dictionary<(Collider, Collider), bool>();

        public static void IgnoreCollision(Collider a_a, Collider a_b, bool a_ignore = true)
        {
            if (a_ignore) { s_ignored.Add((a_a, a_b)); s_ignored.Add((a_b, a_a)); }
            else { s_ignored.Remove((a_a, a_b)); s_ignored.Remove((a_b, a_a)); }
        }

        public static void IgnoreLayerCollision(int a_layer1, int a_layer2, bool a_ignore = true)
        {
            s_ignoredLayers[a_layer1, a_layer2] = s_ignoredLayers[a_layer2, a_layer1] = a_ignore;
        }

        /// <summary>
        /// These origin-and-direction overloads are internal here, whereas Unity makes them public.
        /// </summary>
        internal static bool Raycast(Vector3 a_origin, Vector3 a_direction, float a_distance = Mathf.Infinity, int a_layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(a_origin, a_direction, out hit, a_distance, a_layerMask);
        }

        internal static bool Raycast(Vector3 a_origin, Vector3 a_direction, out RaycastHit a_hit, float a_distance = Mathf.Infinity, int a_layerMask = DefaultRaycastLayers)
        {
            a_hit = default(RaycastHit);
            List<RaycastHit> hits = cast(a_origin, a_direction, a_distance, a_layerMask);
            foreach (RaycastHit h in hits)
                if (a_hit.collider == null || h.distance < a_hit.distance) a_hit = h;
            return hits.Count > 0;
        }

        public static bool Raycast(Ray a_ray, float a_distance = Mathf.Infinity, int a_layerMask = DefaultRaycastLayers)
        {
            return Raycast(a_ray.origin, a_ray.direction, a_distance, a_layerMask);
        }

        public static RaycastHit[] RaycastAll(Ray a_ray, float a_distance = Mathf.Infinity, int a_layerMask = DefaultRaycastLayers)
        {
            return cast(a_ray.origin, a_ray.direction, a_distance, a_layerMask).ToArray();
        }

        public static bool Linecast(Vector3 a_start, Vector3 a_end, int a_layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Linecast(a_start, a_end, out hit, a_layerMask);
        }

        public static bool Linecast(Vector3 a_start, Vector3 a_end, out RaycastHit a_hit, int a_layerMask = DefaultRaycastLayers)
        {
            return Raycast(a_start, a_end - a_start, out a_hit, (a_end - a_start).magnitude, a_layerMask);
        }

        /// <summary>
        /// The sphere is tested against each collider's exact shapes here, while Unity 4 tested
        /// OverlapSphere only against the colliders' bounding volumes.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 a_position, float a_radius, int a_layerMask = AllLayers)
        {
            return overlapSphere(a_position, a_radius, a_layerMask, false).ToArray();
        }

        public static bool CheckSphere(Vector3 a_position, float a_radius, int a_layerMask = DefaultRaycastLayers)
        {
            return overlapSphere(a_position, a_radius, a_layerMask, true).Count > 0;
        }

        static List<Collider> colliders()
        {
            List<Collider> l = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
                if (c.valid) l.Add(c);
            return l;
        }

        static bool inMask(Collider a_c, int a_mask) { return (a_mask & (1 << a_c.gameObject.layer)) != 0; }

        static List<RaycastHit> cast(Vector3 a_origin, Vector3 a_direction, float a_distance, int a_mask)
        {
            List<RaycastHit> l = new List<RaycastHit>();
            Vector3 d = a_direction.normalized;
            RaycastHit hit;
            foreach (Collider c in colliders())
                if (inMask(c, a_mask) && castCollider(c, c.shapes(), a_origin, d, a_distance, out hit)) l.Add(hit);
            return l;
        }

        internal static bool castCollider(Collider a_c, List<PhysicsShape> a_shapes, Vector3 a_origin, Vector3 a_dir, float a_distance, out RaycastHit a_hit)
        {
            a_hit = default(RaycastHit);
            a_hit.distance = a_distance;
            bool any = false;
            foreach (PhysicsShape s in a_shapes)
            {
                float t; Vector3 n, bary;
                if (s.raycast(a_origin, a_dir, out t, out n, out bary) && t <= a_hit.distance)
                {
                    any = true;
                    a_hit = new RaycastHit { point = a_origin + a_dir * t, normal = n, distance = t, collider = a_c, barycentricCoordinate = bary, triangleIndex = s.tri };
                }
            }
            return any;
        }

        static List<Collider> overlapSphere(Vector3 a_position, float a_radius, int a_mask, bool a_first)
        {
            PhysicsShape sphere = PhysicsShape.round(a_position, a_position, a_radius);
            List<Collider> l = new List<Collider>();
            Vector3 n, p; float depth;
            foreach (Collider c in colliders())
            {
                if (!inMask(c, a_mask)) continue;
                foreach (PhysicsShape s in c.shapes())
                    if (PhysicsShape.overlap(s, sphere, out n, out depth, out p)) { l.Add(c); break; }
                if (a_first && l.Count > 0) break;
            }
            return l;
        }

        class Body { public Collider c; public List<PhysicsShape> s; public Vector3 min, max; public Rigidbody rb; }

        internal static void simulate(float a_dt)
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType(typeof(Rigidbody)))
                if (rb.gameObject.activeInHierarchy) rb.step(a_dt);
            s_ignored.RemoveWhere(p => p.Item1 == null || p.Item2 == null);
            List<Body> bodies = new List<Body>();
            foreach (Collider c in colliders())
            {
                Body b = new Body { c = c, s = c.shapes(), rb = c.attachedRigidbody };
                if (b.s.Count == 0) continue;
                b.min = b.s[0].min; b.max = b.s[0].max;
                foreach (PhysicsShape s in b.s) { b.min = Vector3.Min(b.min, s.min); b.max = Vector3.Max(b.max, s.max); }
                bodies.Add(b);
            }
            Dictionary<(Collider, Collider), bool> now = new Dictionary<(Collider, Collider), bool>();
            List<(Collider, string, object)> messages = new List<(Collider, string, object)>();
            for (int i = 0; i < bodies.Count; i++)
                for (int j = i + 1; j < bodies.Count; j++)
                {
                    Body a = bodies[i], b = bodies[j];
                    bool trigger = a.c.isTrigger || b.c.isTrigger, aDyn = a.rb != null && a.rb.dynamic, bDyn = b.rb != null && b.rb.dynamic;
                    if ((a.rb == null && b.rb == null) || (a.rb != null && a.rb == b.rb) || (!trigger && !aDyn && !bDyn)) continue;
                    if (a.min.x > b.max.x || b.min.x > a.max.x || a.min.y > b.max.y || b.min.y > a.max.y || a.min.z > b.max.z || b.min.z > a.max.z) continue;
                    if (s_ignored.Contains((a.c, b.c)) || s_ignoredLayers[a.c.gameObject.layer, b.c.gameObject.layer]) continue;
                    Vector3 normal, point; float depth;
                    if (!touch(a.s, b.s, out normal, out depth, out point)) continue;
                    (Collider, Collider) key = s_contacts.ContainsKey((b.c, a.c)) ? (b.c, a.c) : (a.c, b.c);
                    string phase = s_contacts.ContainsKey(key) ? "Stay" : "Enter";
                    now[key] = trigger;
                    if (trigger)
                    {
                        messages.Add((a.c, "OnTrigger" + phase, b.c));
                        messages.Add((b.c, "OnTrigger" + phase, a.c));
                        continue;
                    }
                    messages.Add((a.c, "OnCollision" + phase, collision(a.c, b.c, normal, point, true)));
                    messages.Add((b.c, "OnCollision" + phase, collision(b.c, a.c, -normal, point, true)));
                    float share = aDyn && bDyn ? b.rb.mass / (a.rb.mass + b.rb.mass) : aDyn ? 1f : 0f;
                    if (aDyn) part(a.rb, normal, depth * share);
                    if (bDyn) part(b.rb, -normal, depth * (1f - share));
                }
            foreach (KeyValuePair<(Collider, Collider), bool> old in s_contacts)
            {
                if (now.ContainsKey(old.Key)) continue;
                Collider a = old.Key.Item1, b = old.Key.Item2;
                if (old.Value)
                {
                    if (a.valid && b.valid) { messages.Add((a, "OnTriggerExit", b)); messages.Add((b, "OnTriggerExit", a)); }
                    continue;
                }
                // as for triggers, a collider destroyed, deactivated or disabled while touching sends no exit (as in Unity)
                if (a.valid && b.valid)
                {
                    messages.Add((a, "OnCollisionExit", collision(a, b, Vector3.zero, Vector3.zero, false)));
                    messages.Add((b, "OnCollisionExit", collision(b, a, Vector3.zero, Vector3.zero, false)));
                }
            }
            s_contacts = now;
            foreach ((Collider c, string name, object arg) in messages)
            {
                if (c == null) continue;
                GameObject g = c.gameObject;
                g.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
                Rigidbody rb = c.attachedRigidbody;
                if (rb != null && rb.gameObject != g) rb.gameObject.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        static bool touch(List<PhysicsShape> a_a, List<PhysicsShape> a_b, out Vector3 a_normal, out float a_depth, out Vector3 a_point)
        {
            a_normal = a_point = Vector3.zero; a_depth = -1f;
            Vector3 n, p; float d;
            foreach (PhysicsShape a in a_a)
                foreach (PhysicsShape b in a_b)
                    if (PhysicsShape.overlap(a, b, out n, out d, out p) && d > a_depth) { a_normal = n; a_depth = d; a_point = p; }
            return a_depth >= 0f;
        }

        /// <summary>
        /// Contact response only moves the body out along the normal by its share of the depth and
        /// removes the inward part of its velocity, with no friction, bounce or spin, unlike Unity,
        /// where friction and the PhysicMaterial also act on the body.
        /// </summary>
        static void part(Rigidbody a_rb, Vector3 a_normal, float a_depth)
        {
            a_rb.transform.position += a_normal * a_depth;
            float into = Vector3.Dot(a_rb.velocity, a_normal);
            if (into < 0f) a_rb.velocity -= a_normal * into;
        }

        static Collision collision(Collider a_self, Collider a_other, Vector3 a_normal, Vector3 a_point, bool a_contact)
        {
            Rigidbody self = a_self != null ? a_self.attachedRigidbody : null, other = a_other != null ? a_other.attachedRigidbody : null;
            return new Collision
            {
                collider = a_other, rigidbody = other,
                contacts = a_contact ? new[] { new ContactPoint { point = a_point, normal = a_normal, thisCollider = a_self, otherCollider = a_other } } : new ContactPoint[0],
                relativeVelocity = (self != null ? self.velocity : Vector3.zero) - (other != null ? other.velocity : Vector3.zero)
            };
        }
    }
}
