// Plain stand-in for the Unity engine: 2D bodies and circle/box colliders with a plain overlap pass for the collision messages; a 3D Rigidbody.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyInterpolation2D { None, Interpolate, Extrapolate }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity, gravityScale = 1f, mass = 1f;
        public bool isKinematic;
        public RigidbodyInterpolation2D interpolation;
        Vector2 force;
        float torque, rot;
        Vector2? moveTo;
        float? turnTo;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
        // Degrees, not wrapped, kept in step with the transform's z angle.
        public float rotation
        {
            get
            {
                float z = transform.eulerAngles.z;
                if (Mathf.Abs(Mathf.Repeat(z - rot + 180f, 360f) - 180f) > 0.01f) rot = z;
                return rot;
            }
            set
            {
                rot = value;
                Vector3 e = transform.eulerAngles;
                transform.eulerAngles = new Vector3(e.x, e.y, value);
            }
        }

        // Applied at the next physics step, as Unity does.
        public void MovePosition(Vector2 p) => moveTo = p;
        public void MoveRotation(float angle) => turnTo = angle;
        public void AddForce(Vector2 f) => force += f;
        public void AddTorque(float t) => torque += t;

        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
                // Torque is divided by mass here, where Unity divides it by the body's rotational
                // inertia.
                angularVelocity += torque / mass * Mathf.Rad2Deg * dt;
                if (moveTo == null) position += velocity * dt;
                if (turnTo == null && angularVelocity != 0f) rotation += angularVelocity * dt;
            }
            if (moveTo != null) position = moveTo.Value;
            if (turnTo != null) rotation = turnTo.Value;
            force = Vector2.zero;
            torque = 0f;
            moveTo = null;
            turnTo = null;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool useGravity = true, isKinematic;
        Vector3 force;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void AddForce(Vector3 f) => force += f;

        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                // Gravity is a fixed downward 9.81 here, while Unity uses the settable
                // Physics.gravity.
                velocity += (force / mass + (useGravity ? new Vector3(0f, -9.81f, 0f) : Vector3.zero)) * dt;
                position += velocity * dt;
            }
            force = Vector3.zero;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        // World shape, refreshed by Shape(): centre, circle radius or box half size and axes, bounding box.
        internal Vector2 center, half, ax, ay, min, max;
        internal float wr;
        internal bool circle;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        public Bounds bounds { get { Shape(); return new Bounds((Vector2)((min + max) * 0.5f), (Vector2)(max - min)); } }
        public bool OverlapPoint(Vector2 point) { Shape(); return Inside(point); }

        internal abstract void Shape();
        internal void Box(Vector2 size)
        {
            Vector3 s = transform.lossyScale;
            center = transform.position;
            ax = transform.right;
            ay = transform.up;
            half = new Vector2(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y)) * 0.5f;
            Vector2 e = new Vector2(Mathf.Abs(ax.x) * half.x + Mathf.Abs(ay.x) * half.y, Mathf.Abs(ax.y) * half.x + Mathf.Abs(ay.y) * half.y);
            min = center - e;
            max = center + e;
            circle = false;
        }
        internal void Circle(float r)
        {
            Vector3 s = transform.lossyScale;
            center = transform.position;
            wr = r * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            min = center - Vector2.one * wr;
            max = center + Vector2.one * wr;
            circle = true;
        }

        Vector2 Local(Vector2 p) => new Vector2(Vector2.Dot(p - center, ax), Vector2.Dot(p - center, ay));
        bool Inside(Vector2 p)
        {
            if (circle) return (p - center).sqrMagnitude <= wr * wr;
            Vector2 l = Local(p);
            return Mathf.Abs(l.x) <= half.x && Mathf.Abs(l.y) <= half.y;
        }
        // The point of this shape nearest to p (p itself when inside a box).
        internal Vector2 Closest(Vector2 p)
        {
            if (circle) return p == center ? center : center + (p - center).normalized * wr;
            Vector2 l = Local(p);
            return center + ax * Mathf.Clamp(l.x, -half.x, half.x) + ay * Mathf.Clamp(l.y, -half.y, half.y);
        }
        internal bool Overlaps(Collider2D o)
        {
            if (min.x > o.max.x || o.min.x > max.x || min.y > o.max.y || o.min.y > max.y) return false;
            if (circle && o.circle) return (center - o.center).sqrMagnitude <= (wr + o.wr) * (wr + o.wr);
            if (circle || o.circle)
            {
                Collider2D c = circle ? this : o, b = circle ? o : this;
                return (b.Closest(c.center) - c.center).sqrMagnitude <= c.wr * c.wr;
            }
            foreach (Vector2 axis in new[] { ax, ay, o.ax, o.ay })
                if (Mathf.Abs(Vector2.Dot(center - o.center, axis)) > Reach(axis) + o.Reach(axis)) return false;
            return true;
        }
        float Reach(Vector2 axis) => Mathf.Abs(Vector2.Dot(ax, axis)) * half.x + Mathf.Abs(Vector2.Dot(ay, axis)) * half.y;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override void Shape() => Circle(radius);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override void Shape() => Box(size);
    }

    public struct ContactPoint2D
    {
        public Vector2 point, normal;
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        internal static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        // After FixedUpdate: moves the bodies, then sends the Enter messages for pairs that began to overlap.
        internal static void Step()
        {
            // Unlike Unity, overlapping bodies are never pushed apart, and only the Enter messages
            // are sent, with no Stay or Exit messages for 2D triggers or collisions.
            Component[] live = Engine.bodies.Where(c => !c.destroyed && c.gameObject.activeInHierarchy && !c.gameObject.IsAsset).ToArray();
            foreach (Component c in live)
                if (c is Rigidbody2D r) r.Step(Time.fixedDeltaTime);
                else if (c is Rigidbody r3) r3.Step(Time.fixedDeltaTime);
            var cols = live.OfType<Collider2D>().Where(c => c.enabled).ToList();
            var bodyOf = cols.ToDictionary(c => c, c => c.attachedRigidbody);
            foreach (Collider2D c in cols) c.Shape();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var begun = new List<(Collider2D, Collider2D)>();
            // Only bodies that are not kinematic count, so a kinematic body against a static
            // collider gets no messages here, even when one of the pair is a trigger, which Unity
            // does report.
            bool Moves(Rigidbody2D r) => r != null && !r.isKinematic;
            // Pairs with a body that moves under physics; each such collider against every other one.
            for (int i = 0; i < cols.Count; i++)
                if (Moves(bodyOf[cols[i]]))
                    for (int j = 0; j < cols.Count; j++)
                    {
                        Collider2D a = cols[i], b = cols[j];
                        if (j == i || j < i && Moves(bodyOf[b]) || bodyOf[a] == bodyOf[b] || !a.Overlaps(b)) continue;
                        var pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                        now.Add(pair);
                        if (!touching.Contains(pair)) begun.Add(pair);
                    }
            touching = now;
            foreach (var (a, b) in begun)
            {
                Tell(a, b, bodyOf[a], bodyOf[b]);
                Tell(b, a, bodyOf[b], bodyOf[a]);
            }
        }

        static void Tell(Collider2D self, Collider2D other, Rigidbody2D body, Rigidbody2D otherBody)
        {
            if (self.destroyed || other.destroyed) return;
            bool trigger = self.isTrigger || other.isTrigger;
            object arg = other;
            if (!trigger)
            {
                Vector2 point = other.Closest(self.center), normal = self.center - point;
                if (normal.sqrMagnitude < 1e-10f) normal = self.center - other.center;
                arg = new Collision2D
                {
                    collider = other, rigidbody = otherBody,
                    contacts = new[] { new ContactPoint2D { point = point, normal = normal.normalized } }
                };
            }
            string message = trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D";
            self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
