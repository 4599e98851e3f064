// Stand-in for UnityEngine's small physics types (Unity 4): RaycastHit, Collision, ContactPoint, ForceMode, RigidbodyConstraints,
// CollisionDetectionMode, PhysicMaterial, HingeJoint, ConstantForce; written from the game's callers.
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2 }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionZ = 8, FreezePosition = 14, FreezeRotation = 112
    }

    public struct RaycastHit
    {
        public Vector3 point, normal, barycentricCoordinate;
        /// <summary>
        /// These are plain fields here, whereas Unity computes them from the mesh of the hit mesh
        /// collider.
        /// </summary>
        public Vector2 textureCoord, textureCoord2, lightmapCoord;
        public float distance;
        public int triangleIndex;
        public Collider collider;
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    internal struct ContactPoint
    {
        internal Vector3 point, normal;
        internal Collider thisCollider, otherCollider;
    }

    public class Collision
    {
        public Collider collider;
        internal Rigidbody rigidbody;
        internal ContactPoint[] contacts;
        internal Vector3 relativeVelocity;
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
    }

    public class PhysicMaterial : Object { }

    public class HingeJoint : Component { }

    public class ConstantForce : Behaviour { }
}
