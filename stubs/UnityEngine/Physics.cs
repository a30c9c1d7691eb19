// A stand-in for the Unity engine: the 2D and 3D rigid bodies, axis-aligned 2D boxes, their contacts
// and the mouse messages.
using System;
using System.Collections.Generic;
using System.Linq;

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

    /// <summary>Mass 1 under gravity (0, -9.81); the box on the same object gives its inertia.</summary>
    public sealed class Rigidbody2D : Component
    {
        Vector2 force;
        float torque;

        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float drag { get; set; }
        public bool isKinematic { get; set; }

        float inertia
        {
            get
            {
                Vector2 size = GetComponent<BoxCollider2D>()?.extent ?? Vector2.zero;
                return (size.x * size.x + size.y * size.y) / 12;
            }
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                velocity += force;
            }
            else
            {
                this.force += force;
            }
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic || inertia == 0)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                angularVelocity += torque / inertia * 180 / MathF.PI;
            }
            else
            {
                this.torque += torque;
            }
        }

        internal void Step(float step)
        {
            if (!isKinematic)
            {
                velocity = (velocity + (new Vector2(0, -9.81f) + force) * step) / (1 + step * drag);
                if (torque != 0)
                {
                    angularVelocity += torque / inertia * 180 / MathF.PI * step;
                }
            }
            force = Vector2.zero;
            torque = 0;
            transform.position += (Vector3)(velocity * step);
            transform.rotation = Quaternion.AngleAxis(angularVelocity * step, Vector3.forward) * transform.rotation;
        }
    }

    /// <summary>An axis-aligned box of size × |scale| about the object's position; rotation is ignored.</summary>
    public sealed class BoxCollider2D : Component
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);

        internal Vector2 extent => new Vector2(size.x * MathF.Abs(transform.lossyScale.x), size.y * MathF.Abs(transform.lossyScale.y));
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

    /// <summary>Angular velocity only, capped at maxAngularVelocity; no gravity.</summary>
    public sealed class Rigidbody : Component
    {
        Vector3 torque;

        public float maxAngularVelocity { get; set; } = 7;
        public Vector3 angularVelocity { get; set; }

        /// <summary>
        /// The mode argument is ignored. Each torque is turned into angular velocity per second
        /// with no inertia, which matches Unity only for ForceMode.Acceleration.
        /// </summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) => this.torque += transform.rotation * torque;

        internal void Step(float step)
        {
            Vector3 spin = angularVelocity + torque * step;
            torque = Vector3.zero;
            angularVelocity = spin.magnitude > maxAngularVelocity ? spin.normalized * maxAngularVelocity : spin;
            transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * step * 180 / MathF.PI, angularVelocity) * transform.rotation;
        }
    }

    static class Physics2D
    {
        static Dictionary<(BoxCollider2D, BoxCollider2D), Vector2> touching = new Dictionary<(BoxCollider2D, BoxCollider2D), Vector2>();
        static readonly HashSet<GameObject> hovered = new HashSet<GameObject>();

        static Rigidbody2D Dynamic(BoxCollider2D box)
        {
            Rigidbody2D body = box.GetComponent<Rigidbody2D>();
            return body != null && !body.isKinematic ? body : null;
        }

        internal static void Step()
        {
            Host.Components<Rigidbody2D>().ForEach(b => b.Step(Host.FixedStep));
            Host.Components<Rigidbody>().ForEach(b => b.Step(Host.FixedStep));

            List<BoxCollider2D> boxes = Host.Components<BoxCollider2D>();
            var now = new Dictionary<(BoxCollider2D, BoxCollider2D), Vector2>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider2D a = boxes[i], b = boxes[j];
                    Rigidbody2D bodyA = Dynamic(a), bodyB = Dynamic(b);
                    Vector2 centreA = a.transform.position, centreB = b.transform.position;
                    Vector2 half = (a.extent + b.extent) / 2;
                    float overlapX = half.x - MathF.Abs(centreA.x - centreB.x);
                    float overlapY = half.y - MathF.Abs(centreA.y - centreB.y);
                    if (bodyA == null && bodyB == null || overlapX <= 0 || overlapY <= 0)
                    {
                        continue;
                    }
                    // Each touching pair gets a single contact at the centre of the overlap
                    // rectangle, where Unity reports points on the touching edges.
                    now[(a, b)] = new Vector2(Middle(centreA.x, a.extent.x, centreB.x, b.extent.x), Middle(centreA.y, a.extent.y, centreB.y, b.extent.y));

                    Vector2 away = overlapX < overlapY
                        ? new Vector2(centreA.x < centreB.x ? -overlapX : overlapX, 0)
                        : new Vector2(0, centreA.y < centreB.y ? -overlapY : overlapY);
                    float share = bodyA != null && bodyB != null ? 0.5f : 1;
                    Push(bodyA, away * share);
                    Push(bodyB, away * -share);
                }
            }
            foreach (KeyValuePair<(BoxCollider2D, BoxCollider2D), Vector2> pair in now)
            {
                Collide(pair.Key, touching.ContainsKey(pair.Key) ? "OnCollisionStay2D" : "OnCollisionEnter2D", pair.Value);
            }
            foreach (KeyValuePair<(BoxCollider2D, BoxCollider2D), Vector2> pair in touching.Where(p => !now.ContainsKey(p.Key)))
            {
                Collide(pair.Key, "OnCollisionExit2D", pair.Value);
            }
            touching = now;
        }

        /// <summary>The middle of where two intervals, each a centre and a size, overlap.</summary>
        static float Middle(float centreA, float sizeA, float centreB, float sizeB) =>
            (MathF.Max(centreA - sizeA / 2, centreB - sizeB / 2) + MathF.Min(centreA + sizeA / 2, centreB + sizeB / 2)) / 2;

        /// <summary>Moves the body out by the offset; it loses its speed against that direction.</summary>
        static void Push(Rigidbody2D body, Vector2 offset)
        {
            if (body == null)
            {
                return;
            }
            body.transform.position += (Vector3)offset;
            Vector2 velocity = body.velocity;
            velocity.x = offset.x * velocity.x < 0 ? 0 : velocity.x;
            velocity.y = offset.y * velocity.y < 0 ? 0 : velocity.y;
            body.velocity = velocity;
        }

        static void Collide((BoxCollider2D a, BoxCollider2D b) pair, string message, Vector2 point)
        {
            pair.a.gameObject.Tell(message, Contact(pair.b, point));
            pair.b.gameObject.Tell(message, Contact(pair.a, point));
        }

        static Collision2D Contact(BoxCollider2D other, Vector2 point) => new Collision2D
        {
            gameObject = other.gameObject,
            rigidbody = other.GetComponent<Rigidbody2D>(),
            contacts = new[] { new ContactPoint2D { point = point } }
        };

        /// <summary>OnMouseOver to each box under the mouse, OnMouseExit when the mouse leaves it.</summary>
        internal static void Mouse()
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                return;
            }
            foreach (BoxCollider2D box in Host.Components<BoxCollider2D>())
            {
                Vector3 centre = box.transform.position;
                Vector3 point = camera.ScreenToWorldPoint(new Vector3(Host.mousePosition.x, Host.mousePosition.y, centre.z - camera.transform.position.z));
                bool over = MathF.Abs(point.x - centre.x) <= box.extent.x / 2 && MathF.Abs(point.y - centre.y) <= box.extent.y / 2;
                if (over)
                {
                    hovered.Add(box.gameObject);
                    // Only OnMouseOver and OnMouseExit are sent, while Unity also sends
                    // OnMouseEnter, OnMouseDown and the other mouse messages.
                    box.gameObject.Tell("OnMouseOver");
                }
                else if (hovered.Remove(box.gameObject))
                {
                    box.gameObject.Tell("OnMouseExit");
                }
            }
        }
    }
}
