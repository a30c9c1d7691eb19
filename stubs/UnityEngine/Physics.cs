// A stand-in for the Unity engine: the 2D and 3D rigid bodies and the 2D boxes and contacts.
namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public enum ForceMode
    {
        Acceleration = 5
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float drag { get; set; }
        public bool isKinematic { get; set; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
        }
    }

    public sealed class BoxCollider2D : Component
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
    }

    public sealed class Collision2D
    {
        public GameObject gameObject { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public sealed class Rigidbody : Component
    {
        public float maxAngularVelocity { get; set; } = 7;
        public Vector3 angularVelocity { get; set; }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
        }
    }

    static class Physics2D
    {
        internal static void Step()
        {
        }

        internal static void Mouse()
        {
        }
    }
}
