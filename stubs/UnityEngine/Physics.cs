// Stand-in for the Unity engine: 2D bodies, colliders and joints. Nothing is detected: Host is told
// of contacts and sends the messages; each physics step moves the dynamic bodies.
namespace UnityEngine
{
    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
    }

    public enum RigidbodyType2D
    {
        Dynamic,
        Static,
    }

    public class Rigidbody2D : Component
    {
        public float mass = 1;
        public Vector2 velocity;
        // Degrees per second.
        public float angularVelocity;
        public float gravityScale = 1;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        private Vector2 force;
        private float torque;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public void AddForce(Vector2 f) => force += f;

        public void AddForceAtPosition(Vector2 f, Vector2 at)
        {
            force += f;
            Vector2 arm = at - position;
            torque += arm.x * f.y - arm.y * f.x;
        }

        public void AddTorque(float t) => torque += t;

        public void MoveRotation(float angle) => transform.rotation = Quaternion.Euler(0, 0, angle);

        // A static body does not move. The body's moment of inertia is taken as its mass.
        internal void step(float dt)
        {
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                velocity += (force / mass + Physics2D.gravity * gravityScale) * dt;
                angularVelocity += torque / mass * Mathf.Rad2Deg * dt;
                position += velocity * dt;
                transform.rotation = Quaternion.Euler(0, 0, angularVelocity * dt) * transform.rotation;
            }
            force = Vector2.zero;
            torque = 0;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        public void SetPath(int index, Vector2[] path) => points = path;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public struct ContactPoint2D { }

    public class Collision2D
    {
        public ContactPoint2D[] contacts;
    }

    // Holds nothing together here; the scripts only switch it and read it.
    public class FixedJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
    }
}
