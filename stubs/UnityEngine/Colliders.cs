// Stand-in for the Unity engine (UnityEngine.Collider2D, BoxCollider2D, CircleCollider2D, Rigidbody2D): 2D shapes
// placed by their transform (axis-aligned boxes, circles) and bodies moved by the physics step in Physics2D.cs.
using System;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public enum RigidbodyInterpolation2D { None, Interpolate, Extrapolate }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        internal abstract Shape World();

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody2D>();
                    if (rb) return rb;
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                Shape s = World();
                return new Bounds(new Vector3(s.c.x, s.c.y, transform.position.z), new Vector3(2f * s.h.x, 2f * s.h.y, 0f));
            }
        }

        public bool OverlapPoint(Vector2 point) { return World().Contains(point); }

        internal Vector2 Center() { return transform.TransformPoint(offset); }

        internal Vector2 Scale() { return transform.lossyScale; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Shape World()
        {
            Vector2 s = Scale();
            return new Shape { c = Center(), h = new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f) };
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Shape World()
        {
            Vector2 s = Scale();
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return new Shape { c = Center(), h = new Vector2(r, r), r = r, circle = true };
        }
    }

    public sealed class Rigidbody2D : Component
    {
        public float mass = 1f;
        public float drag;
        public bool isKinematic;
        public RigidbodyInterpolation2D interpolation;
        [NonSerialized] public Vector2 velocity;
        [NonSerialized] public float angularVelocity;
        [NonSerialized] Vector2 m_Force;

        public Vector2 position { get { return transform.position; } }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Force) m_Force += force;
            else if (!isKinematic) velocity += force / mass;
        }

        internal void Move(Vector2 by)
        {
            Vector3 p = transform.position;
            transform.position = new Vector3(p.x + by.x, p.y + by.y, p.z);
        }

        internal void Integrate(float dt)
        {
            if (!isKinematic) velocity = (velocity + m_Force * (dt / mass)) * (1f / (1f + dt * drag));
            m_Force = new Vector2(0f, 0f);
            if (angularVelocity != 0f) transform.Rotate(0f, 0f, angularVelocity * dt);
        }
    }
}
