// Stand-in for the Unity engine (UnityEngine.Physics2D, LayerMask, RaycastHit2D, Collision2D, ContactPoint2D): the
// fixed physics step (bodies, push-out from solids, trigger and collision messages) and the ray and overlap queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Player", "Players", "Enemies", "Wall", "Blocker", "Door", "Interactable", "Objects" };
        int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_Names, layerName); }
    }

    public struct RaycastHit2D
    {
        internal readonly float distance;

        internal RaycastHit2D(Collider2D hit, Vector2 at, float dist) { collider = hit; point = at; distance = dist; }

        public Collider2D collider { get; }
        public Vector2 point { get; }
        public Transform transform { get { return collider == null ? null : (collider.attachedRigidbody ?? (Component)collider).transform; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct ContactPoint2D
    {
        internal ContactPoint2D(Vector2 at) { point = at; }

        public Vector2 point { get; }
    }

    public sealed class Collision2D
    {
        readonly Rigidbody2D m_Body;

        internal Collision2D(Collider2D self, Collider2D other, bool touching)
        {
            collider = other;
            m_Body = other.attachedRigidbody;
            contacts = touching ? new[] { new ContactPoint2D(other.World().Closest(self.World().c)) } : new ContactPoint2D[0];
        }

        public Collider2D collider { get; }
        public ContactPoint2D[] contacts { get; }
        public GameObject gameObject { get { return m_Body ? m_Body.gameObject : collider.gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
    }

    // A collider's world shape: an axis-aligned box (half extents h) or a circle (radius r, h its box).
    internal struct Shape
    {
        internal Vector2 c, h;
        internal float r;
        internal bool circle;

        internal bool Contains(Vector2 p)
        {
            Vector2 d = p - c;
            return circle ? d.sqrMagnitude <= r * r : Math.Abs(d.x) <= h.x && Math.Abs(d.y) <= h.y;
        }

        internal Vector2 Closest(Vector2 p)
        {
            if (Contains(p)) return p;
            return circle ? c + (p - c) * (r / (p - c).magnitude) : new Vector2(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y));
        }

        static float Sign(float f) { return f < 0f ? -1f : 1f; }

        // How deep this shape is in o (negative: the gap between them), and the direction n that takes it out.
        internal float Depth(Shape o, out Vector2 n)
        {
            Vector2 d = c - o.c;
            if (circle && o.circle)
            {
                float m = d.magnitude;
                n = m > 1E-06f ? d / m : new Vector2(0f, 1f);
                return r + o.r - m;
            }
            if (!circle && !o.circle)
            {
                float px = h.x + o.h.x - Math.Abs(d.x), py = h.y + o.h.y - Math.Abs(d.y);
                n = px < py ? new Vector2(Sign(d.x), 0f) : new Vector2(0f, Sign(d.y));
                return Math.Min(px, py);
            }
            Shape box = circle ? o : this;
            float rad = circle ? r : o.r;
            Vector2 q = circle ? d : -d, nb;
            float ox = box.h.x - Math.Abs(q.x), oy = box.h.y - Math.Abs(q.y), depth;
            if (ox >= 0f && oy >= 0f)
            {
                nb = ox < oy ? new Vector2(Sign(q.x), 0f) : new Vector2(0f, Sign(q.y));
                depth = rad + Math.Min(ox, oy);
            }
            else
            {
                Vector2 e = q - new Vector2(Mathf.Clamp(q.x, -box.h.x, box.h.x), Mathf.Clamp(q.y, -box.h.y, box.h.y));
                float m = e.magnitude;
                nb = e / m;
                depth = rad - m;
            }
            n = circle ? nb : -nb;
            return depth;
        }

        // Distance t along the unit direction dir from o (outside the shape) to where the ray enters it.
        internal bool Ray(Vector2 o, Vector2 dir, out float t)
        {
            if (circle)
            {
                Vector2 m = o - c;
                float b = m.x * dir.x + m.y * dir.y, disc = b * b - m.sqrMagnitude + r * r;
                t = -b - (float)Math.Sqrt(Math.Max(disc, 0f));
                return disc >= 0f && t >= 0f;
            }
            float lo = 0f, hi = float.MaxValue;
            for (int i = 0; i < 2; i++)
            {
                float oa = i == 0 ? o.x : o.y, da = i == 0 ? dir.x : dir.y, ca = i == 0 ? c.x : c.y, ha = i == 0 ? h.x : h.y;
                if (Math.Abs(da) < 1E-09f)
                {
                    if (Math.Abs(oa - ca) > ha) hi = -1f;
                    continue;
                }
                float t1 = (ca - ha - oa) / da, t2 = (ca + ha - oa) / da;
                lo = Math.Max(lo, Math.Min(t1, t2));
                hi = Math.Min(hi, Math.Max(t1, t2));
            }
            t = lo;
            return lo <= hi;
        }
    }

    public static class Physics2D
    {
        const float Skin = 0.01f;
        static Dictionary<(int, int), (Collider2D a, Collider2D b, bool trigger)> s_Touching = new Dictionary<(int, int), (Collider2D, Collider2D, bool)>();

        static Physics2D() { UnityStandIn.Host.Resetting += () => s_Touching.Clear(); }

        sealed class Entry
        {
            internal Collider2D col;
            internal Rigidbody2D body;
            internal Shape s;
            internal bool Dynamic { get { return body != null && !body.isKinematic; } }
        }

        static IEnumerable<Collider2D> Live(int layerMask)
        {
            foreach (var go in GameObject.Live(true))
            {
                if ((layerMask & 1 << go.layer) == 0) continue;
                foreach (var c in go.m_Components.ToArray()) if (c is Collider2D col && col && col.enabled) yield return col;
            }
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -5)
        {
            return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        }

        // Sorted by distance; a collider that holds the origin is not hit.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -5)
        {
            var hits = new List<RaycastHit2D>();
            float len = direction.magnitude;
            if (len < 1E-06f) return hits.ToArray();
            Vector2 dir = direction / len;
            foreach (var c in Live(layerMask))
            {
                Shape s = c.World();
                if (!s.Contains(origin) && s.Ray(origin, dir, out float t) && t <= distance) hits.Add(new RaycastHit2D(c, origin + dir * t, t));
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -5) { return OverlapCircleAll(point, radius, layerMask).FirstOrDefault(); }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -5)
        {
            var ball = new Shape { c = point, h = new Vector2(radius, radius), r = radius, circle = true };
            return Live(layerMask).Where(c => ball.Depth(c.World(), out _) >= 0f).ToArray();
        }

        // One fixed step: move the bodies (fast dynamic ones in short pieces), pushing dynamic solids out of other
        // solids, then send the contact messages.
        internal static void Step(float dt)
        {
            var bodies = new List<Rigidbody2D>();
            var all = new List<Entry>();
            foreach (var go in GameObject.Live(true))
            {
                foreach (var c in go.m_Components.ToArray())
                {
                    if (c is Rigidbody2D rb && rb) bodies.Add(rb);
                    else if (c is Collider2D col && col && col.enabled) all.Add(new Entry { col = col });
                }
            }
            foreach (var e in all)
            {
                e.body = e.col.attachedRigidbody;
                e.s = e.col.World();
            }
            foreach (var rb in bodies)
            {
                rb.Integrate(dt);
                int n = rb.isKinematic ? 1 : Math.Min(100, Math.Max(1, (int)Math.Ceiling(rb.velocity.magnitude * dt / 0.05f)));
                for (int k = 0; k < n; k++)
                {
                    Push(rb, rb.velocity * (dt / n), all);
                    if (!rb.isKinematic) Resolve(rb, all);
                }
            }
            all.Sort((x, y) => (x.s.c.x - x.s.h.x).CompareTo(y.s.c.x - y.s.h.x));
            var now = new Dictionary<(int, int), (Collider2D a, Collider2D b, bool trigger)>();
            for (int i = 0; i < all.Count; i++)
            {
                Entry a = all[i];
                for (int j = i + 1; j < all.Count && all[j].s.c.x - all[j].s.h.x <= a.s.c.x + a.s.h.x + Skin; j++)
                {
                    Entry b = all[j];
                    bool trigger = a.col.isTrigger || b.col.isTrigger;
                    if (a.body == b.body || !trigger && !a.Dynamic && !b.Dynamic) continue;
                    if (a.s.Depth(b.s, out _) <= (trigger ? 0f : -Skin)) continue;
                    int ia = a.col.GetInstanceID(), ib = b.col.GetInstanceID();
                    now[ia < ib ? (ia, ib) : (ib, ia)] = (a.col, b.col, trigger);
                }
            }
            var before = s_Touching;
            s_Touching = now;
            foreach (var p in before) if (!now.ContainsKey(p.Key)) Send(p.Value, "Exit");
            foreach (var p in now) Send(p.Value, before.ContainsKey(p.Key) ? "Stay" : "Enter");
        }

        // A collider disabled, deactivated or destroyed leaves its contacts at once: the exit messages go out while it still exists.
        internal static void Leave(Collider2D col)
        {
            foreach (var p in s_Touching.Where(p => p.Value.a == col || p.Value.b == col).ToList())
            {
                s_Touching.Remove(p.Key);
                Send(p.Value, "Exit");
            }
        }

        static void Resolve(Rigidbody2D body, List<Entry> all)
        {
            foreach (var a in all)
            {
                if (a.body != body || a.col.isTrigger) continue;
                foreach (var b in all)
                {
                    if (b.col.isTrigger || b.body == body) continue;
                    float depth = a.s.Depth(b.s, out Vector2 n);
                    if (depth <= 0f) continue;
                    float share = b.Dynamic ? b.body.mass / (body.mass + b.body.mass) : 1f;
                    Push(body, n * (depth * share), all);
                    Stop(body, n);
                    if (!b.Dynamic) continue;
                    Push(b.body, n * (depth * (share - 1f)), all);
                    Stop(b.body, -n);
                }
            }
        }

        // Takes away the part of a body's velocity that goes against the direction n it was pushed out along.
        static void Stop(Rigidbody2D body, Vector2 n)
        {
            float into = body.velocity.x * n.x + body.velocity.y * n.y;
            if (into < 0f) body.velocity -= n * into;
        }

        static void Push(Rigidbody2D body, Vector2 by, List<Entry> all)
        {
            if (by.sqrMagnitude == 0f) return;
            body.Move(by);
            foreach (var e in all) if (e.body == body) e.s = e.col.World();
        }

        static void Send((Collider2D a, Collider2D b, bool trigger) pair, string stage)
        {
            Send(pair.a, pair.b, pair.trigger, stage);
            Send(pair.b, pair.a, pair.trigger, stage);
        }

        // The message goes to the scripts on the collider's object and on its body's object.
        static void Send(Collider2D self, Collider2D other, bool trigger, string stage)
        {
            GameObject go = self.gameObject;
            if (!go) return;
            string name = (trigger ? "OnTrigger" : "OnCollision") + stage + "2D";
            object arg = trigger ? (object)other : new Collision2D(self, other, stage != "Exit");
            Rigidbody2D rb = self.attachedRigidbody;
            Tell(go, name, arg);
            if (rb && rb.gameObject != go) Tell(rb.gameObject, name, arg);
        }

        static void Tell(GameObject go, string name, object arg)
        {
            foreach (var c in go.m_Components.ToArray()) if (c is MonoBehaviour && c) Messages.Call(c, name, arg);
        }
    }
}
