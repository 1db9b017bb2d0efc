// Stand-in for UnityEngine's physics types (Rigidbody, Collider and its kinds, WheelCollider, WheelHit, WheelFrictionCurve,
// JointSpring, PhysicMaterial, Physics, Collision, RaycastHit and their enums) (Unity 4 API shape), written from their callers
// in this project. Inert: nothing is simulated; bodies keep what they are given and colliders report no hits.
namespace UnityEngine {

    [System.Flags]
    public enum RigidbodyConstraints {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2 }

    public class Rigidbody : Component {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; }
        public float angularDrag { get; set; }
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; }
        public Vector3 centerOfMass { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        public Rigidbody() { mass = 1f; angularDrag = 0.05f; detectCollisions = true; }

        public void Sleep() { }
        public void WakeUp() { }
        // No simulation: forces change nothing.
        public void AddForce(Vector3 force) { }
        public void AddForceAtPosition(Vector3 force, Vector3 position) { }

        public Vector3 GetPointVelocity(Vector3 worldPoint) {
            // Spins about the transform's position and ignores centerOfMass, whereas Unity spins
            // the body about its centre of mass.
            return velocity + Vector3.Cross(angularVelocity, worldPoint - transform.position);
        }
    }

    public class PhysicMaterial : Object {
        public PhysicMaterial() { dynamicFriction = 0.6f; }
        public float dynamicFriction { get; set; }
    }

    public class Collider : Component {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }
    }

    public class BoxCollider : Collider { }
    public class CapsuleCollider : Collider { }
    public class MeshCollider : Collider { }

    public struct JointSpring {
        public float spring;
        public float damper;
    }

    public struct WheelFrictionCurve {
        public float extremumSlip { get; set; }
        public float extremumValue { get; set; }
        public float asymptoteSlip { get; set; }
        public float asymptoteValue { get; set; }
        public float stiffness { get; set; }
    }

    public struct WheelHit {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float force { get; set; }
        public float sidewaysSlip { get; set; }
        public Collider collider { get; set; }
    }

    public class WheelCollider : Collider {
        public float radius { get; set; }
        public float mass { get; set; }
        public float suspensionDistance { get; set; }
        public JointSpring suspensionSpring { get; set; }
        public WheelFrictionCurve forwardFriction { get; set; }
        public WheelFrictionCurve sidewaysFriction { get; set; }
        /// <summary>
        /// Both values are fixed here, since no wheel turns or touches anything; Unity reports them
        /// from the simulation.
        /// </summary>
        public float rpm { get { return 0f; } }
        public bool isGrounded { get { return false; } }

        public WheelCollider() {
            radius = 0.5f; mass = 1f; suspensionDistance = 0.1f;
            JointSpring spring = new JointSpring(); spring.spring = 5500f; spring.damper = 1000f;
            suspensionSpring = spring;
            WheelFrictionCurve f = new WheelFrictionCurve();
            f.extremumSlip = 1f; f.extremumValue = 20000f; f.asymptoteSlip = 2f; f.asymptoteValue = 10000f; f.stiffness = 1f;
            forwardFriction = f;
            sidewaysFriction = f;
        }

        // Never on the ground: there is no ground.
        public bool GetGroundHit(out WheelHit hit) { hit = default(WheelHit); return false; }
    }

    public struct RaycastHit {
        public Vector2 textureCoord { get; set; }
    }

    public class Collision {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null; } }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : rigidbody != null ? rigidbody.gameObject : null; } }
    }

    public class Physics {
        public const int DefaultRaycastLayers = -5;

        // Nothing is there to hit.
        public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
            hitInfo = default(RaycastHit);
            return false;
        }
    }
}
