// Stand-in for UnityEngine.Rigidbody (Unity 4), written from the game's callers; Physics.simulate integrates it.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        internal float mass = 1f, drag, angularDrag = 0.05f;
        public bool isKinematic, useGravity = true;
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;
        private Vector3 m_acceleration, m_velocityChange, m_angularAcceleration, m_angularVelocityChange;

        public void AddForce(Vector3 a_force, ForceMode a_mode = ForceMode.Force)
        {
            add(ref m_acceleration, ref m_velocityChange, a_force, a_mode, mass);
        }

        internal void AddTorque(Vector3 a_torque, ForceMode a_mode = ForceMode.Force)
        {
            Collider c = GetComponent<Collider>();
            Vector3 e = c != null ? c.bounds.extents : Vector3.one * 0.5f;
            float r = Mathf.Max(0.01f, Mathf.Max(e.x, Mathf.Max(e.y, e.z)));
            // Inertia here is a solid sphere's 0.4·m·r², with r the collider's largest bounds
            // extent (at least 0.01), whereas Unity uses the body's inertia tensor.
            add(ref m_angularAcceleration, ref m_angularVelocityChange, a_torque, a_mode, 0.4f * mass * r * r);
        }

        public void AddForceAtPosition(Vector3 a_force, Vector3 a_position, ForceMode a_mode = ForceMode.Force)
        {
            AddForce(a_force, a_mode);
            AddTorque(Vector3.Cross(a_position - transform.TransformPoint(centerOfMass), a_force), a_mode);
        }

        public void AddExplosionForce(float a_force, Vector3 a_position, float a_radius, float a_upwardsModifier = 0f, ForceMode a_mode = ForceMode.Force)
        {
            Vector3 d = transform.TransformPoint(centerOfMass) - a_position;
            float dist = d.magnitude;
            if (a_radius > 0f && dist > a_radius)
                return;
            // a_upwardsModifier is ignored here, whereas Unity uses it to lift the direction of
            // the force.
            AddForce((dist > 0f ? d / dist : Vector3.up) * a_force * (a_radius > 0f ? 1f - dist / a_radius : 1f), a_mode);
        }

        public void MovePosition(Vector3 a_position)
        {
            // Moves the transform at once, whereas Unity moves the body during the next physics
            // step.
            transform.position = a_position;
        }

        private static void add(ref Vector3 a_acceleration, ref Vector3 a_change, Vector3 a_value, ForceMode a_mode, float a_inertia)
        {
            if (a_mode == ForceMode.Force) a_acceleration += a_value / a_inertia;
            else if (a_mode == ForceMode.Acceleration) a_acceleration += a_value;
            else if (a_mode == ForceMode.Impulse) a_change += a_value / a_inertia;
            else a_change += a_value;
        }

        internal bool dynamic { get { return this != null && !isKinematic; } }

        internal void step(float a_dt)
        {
            Vector3 dv = m_velocityChange + m_acceleration * a_dt, dw = m_angularVelocityChange + m_angularAcceleration * a_dt;
            m_acceleration = m_velocityChange = m_angularAcceleration = m_angularVelocityChange = Vector3.zero;
            if (isKinematic)
                return;
            velocity = (velocity + dv) * Mathf.Clamp01(1f - drag * a_dt);
            angularVelocity = (angularVelocity + dw) * Mathf.Clamp01(1f - angularDrag * a_dt);
            for (int i = 0; i < 3; i++)
            {
                if (((int)constraints & (2 << i)) != 0) velocity[i] = 0f;
                if (((int)constraints & (16 << i)) != 0) angularVelocity[i] = 0f;
            }
            if (velocity.sqrMagnitude > 0f)
                transform.position += velocity * a_dt;
            float w = angularVelocity.magnitude;
            if (w > 0f)
                transform.rotation = Quaternion.AngleAxis(w * a_dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
        }
    }
}
