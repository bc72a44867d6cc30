// Stand-in helper for UnityEngine's 2D physics (not Unity): the collider registry, the step of the bodies, contacts and their messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using nkast.Aether.Physics2D.Collision.Shapes;
using UnityEngine;

namespace StandIn
{
    internal static class Physics2DWorld
    {
        internal static readonly List<Collider2D> Colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> Bodies = new List<Rigidbody2D>();

        // Layer collision matrix: bit j of LayerMasks[i] set when layers i and j collide.
        internal static readonly int[] LayerMasks = NewLayerMasks();

        // Shapes apart by no more than this count as touching.
        const float TouchSlop = 2f * Contacts2D.Skin;

        static Dictionary<(Collider2D, Collider2D), Touch> lastCollisions = NewPairs<Touch>();
        static Dictionary<(Collider2D, Collider2D), Touch> lastTriggers = NewPairs<Touch>();

        [ModuleInitializer]
        internal static void Init()
        {
            // The step runs on Host.BeforeUpdate and advances by Time.deltaTime. By default, Unity
            // instead simulates 2D physics in fixed steps of Time.fixedDeltaTime in the
            // FixedUpdate cycle.
            Host.BeforeUpdate += Step;
        }

        static int[] NewLayerMasks()
        {
            var masks = new int[32];
            for (int i = 0; i < 32; i++)
                masks[i] = -1;
            return masks;
        }

        // A collider taking part in physics now: alive, enabled, active, in a scene, its body simulated.
        internal static bool IsLive(Collider2D c, out Rigidbody2D body)
        {
            body = null;
            if (c == null || !c.enabled)
                return false;
            GameObject go = c.gameObject;
            if (go == null || go.standInAsset || !go.activeInHierarchy)
                return false;
            body = c.attachedRigidbody;
            return body == null || body.simulated;
        }

        internal static bool Ignored(Collider2D a, Collider2D b)
        {
            if (a.standInIgnored != null && a.standInIgnored.Contains(b))
                return true;
            return (LayerMasks[a.gameObject.layer & 31] & (1 << (b.gameObject.layer & 31))) == 0;
        }

        // Rotational inertia from the box around the body's colliders.
        internal static float Inertia(Rigidbody2D body)
        {
            // The inertia comes from the world-aligned box around the body's colliders, not from
            // their shapes and density as in Unity.
            float minX = float.PositiveInfinity, minY = float.PositiveInfinity, maxX = float.NegativeInfinity, maxY = float.NegativeInfinity;
            foreach (Collider2D c in Colliders)
                if (c != null && c.attachedRigidbody == body)
                {
                    Geo2D g = c.StandInWorldGeo();
                    if (g.IsEmpty)
                        continue;
                    minX = MathF.Min(minX, g.MinX); minY = MathF.Min(minY, g.MinY);
                    maxX = MathF.Max(maxX, g.MaxX); maxY = MathF.Max(maxY, g.MaxY);
                }
            float w = maxX > minX ? maxX - minX : 0f, h = maxY > minY ? maxY - minY : 0f;
            return MathF.Max(body.Mass * (w * w + h * h) / 12f, 1e-4f);
        }

        // ---- the step ----

        sealed class Entry
        {
            internal Collider2D C;
            internal Rigidbody2D Body;
            internal Geo2D Geo;
            internal bool Dynamic { get { return Body != null && Body.bodyType == RigidbodyType2D.Dynamic; } }
        }

        // A contact between A and B; Normal points from B toward A.
        sealed class Touch
        {
            internal Collider2D A, B;
            internal Rigidbody2D BodyA, BodyB;
            internal Vector2 Normal;
            internal Vector2[] Points = Array.Empty<Vector2>();
            internal float Separation;
        }

        sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
        {
            public bool Equals((Collider2D, Collider2D) x, (Collider2D, Collider2D) y)
            {
                return ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2);
            }

            public int GetHashCode((Collider2D, Collider2D) p)
            {
                return RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2);
            }
        }

        static Dictionary<(Collider2D, Collider2D), T> NewPairs<T>()
        {
            return new Dictionary<(Collider2D, Collider2D), T>(new PairComparer());
        }

        internal static void Step()
        {
            float dt = Time.deltaTime;
            var live = new List<Entry>();
            foreach (Collider2D c in Colliders.ToArray())
            {
                c.standInTouching.Clear();
                if (IsLive(c, out Rigidbody2D body))
                    live.Add(new Entry { C = c, Body = body });
            }

            // kinematic bodies first, so that dynamic ones meet them where they are now
            var moved = NewPairs<Touch>();
            Rigidbody2D[] bodies = Bodies.ToArray();
            foreach (Rigidbody2D body in bodies)
                if (Steps(body) && body.bodyType != RigidbodyType2D.Dynamic)
                    MoveBody(body, dt, live, moved);
            foreach (Entry e in live)
                e.Geo = e.C.StandInWorldGeo();
            foreach (Rigidbody2D body in bodies)
                if (Steps(body) && body.bodyType == RigidbodyType2D.Dynamic)
                    MoveBody(body, dt, live, moved);

            // a body that stays still (under Unity's sleep tolerances) falls asleep
            foreach (Rigidbody2D body in bodies)
                if (Steps(body))
                {
                    bool still = dt > 0f && Geo2D.Len(body.position - body.standInLastPosition) <= 0.01f * dt
                        && Geo2D.Len(body.velocity) <= 0.01f && MathF.Abs(body.angularVelocity) <= 2f;
                    body.standInStill = still ? body.standInStill + dt : 0f;
                    body.standInLastPosition = body.position;
                }

            // contacts where everything ended up (sweep over the boxes sorted by left edge)
            foreach (Entry e in live)
                e.Geo = e.C.StandInWorldGeo();
            live.RemoveAll(e => e.Geo.IsEmpty);
            live.Sort((a, b) => a.Geo.MinX.CompareTo(b.Geo.MinX));
            var collisions = NewPairs<Touch>();
            var triggers = NewPairs<Touch>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count && live[j].Geo.MinX <= live[i].Geo.MaxX + TouchSlop; j++)
                {
                    Geo2D a = live[i].Geo, b = live[j].Geo;
                    if (b.MinY > a.MaxY + TouchSlop || b.MaxY < a.MinY - TouchSlop)
                        continue;
                    Classify(live[i], live[j], collisions, triggers);
                }
            // touches met on the way that came apart again (a bounce)
            foreach (KeyValuePair<(Collider2D, Collider2D), Touch> kv in moved)
                if (!collisions.ContainsKey(kv.Key) && IsLive(kv.Key.Item1, out _) && IsLive(kv.Key.Item2, out _))
                    collisions[kv.Key] = kv.Value;

            foreach (Touch t in collisions.Values)
            {
                t.A.standInTouching.Add(t.B);
                t.B.standInTouching.Add(t.A);
            }
            foreach (Touch t in triggers.Values)
            {
                t.A.standInTouching.Add(t.B);
                t.B.standInTouching.Add(t.A);
            }
            Dispatch(collisions, triggers);
        }

        static bool Steps(Rigidbody2D body)
        {
            return body != null && body.simulated && body.gameObject != null && !body.gameObject.standInAsset && body.gameObject.activeInHierarchy;
        }

        static void MoveBody(Rigidbody2D body, float dt, List<Entry> live, Dictionary<(Collider2D, Collider2D), Touch> moved)
        {
            if (body.standInHasMove)
            {
                body.standInHasMove = false;
                body.position = body.standInMoveTo;
            }
            if (body.standInHasTurn)
            {
                body.standInHasTurn = false;
                body.rotation = body.standInTurnTo;
            }
            Vector2 force = body.standInForce;
            float torque = body.standInTorque;
            body.standInForce = new Vector2(0f, 0f);
            body.standInTorque = 0f;
            if (body.bodyType == RigidbodyType2D.Static || dt <= 0f)
                return;

            bool dynamic = body.bodyType == RigidbodyType2D.Dynamic;
            Vector2 v = body.velocity;
            float w = body.angularVelocity;
            if (dynamic)
            {
                Vector2 g = Physics2D.gravity * body.gravityScale;
                v = (v + (g + force * (1f / body.Mass)) * dt) * (1f / (1f + dt * MathF.Max(0f, body.drag)));
                if (torque != 0f)
                    w += torque / Inertia(body) * (180f / MathF.PI) * dt;
                w *= 1f / (1f + dt * MathF.Max(0f, body.angularDrag));
            }
            RigidbodyConstraints2D k = body.constraints;
            if ((k & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0f;
            if ((k & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0f;
            if ((k & RigidbodyConstraints2D.FreezeRotation) != 0) w = 0f;
            body.standInImpactVelocity = v;
            if (w != 0f)
                body.rotation = body.rotation + w * dt;

            Vector2 start = body.position;
            Vector2 off = v * dt;
            var mine = new List<Entry>();
            if (dynamic)
                foreach (Entry e in live)
                    if (e.Body == body && !e.C.isTrigger)
                    {
                        e.Geo = e.C.StandInWorldGeo();   // after this step's turn or MovePosition
                        mine.Add(e);
                    }
            if (mine.Count > 0)
            {
                // obstacles: solid colliders without a dynamic body whose box the move can reach
                var pairs = new List<(Entry own, Entry other)>();
                float thinnest = float.PositiveInfinity;
                foreach (Entry m in mine)
                {
                    Geo2D g = m.Geo;
                    thinnest = MathF.Min(thinnest, MathF.Min(g.MaxX - g.MinX, g.MaxY - g.MinY));
                    foreach (Entry o in live)
                    {
                        // Other dynamic bodies are skipped as obstacles, so two dynamic bodies
                        // pass through each other here, unlike Unity, where they collide.
                        if (o.C.isTrigger || o.Body == body || o.Dynamic || Ignored(m.C, o.C))
                            continue;
                        Geo2D og = o.Geo;
                        if (og.IsEmpty
                            || og.MinX > MathF.Max(g.MaxX, g.MaxX + off.x) + 0.1f || og.MaxX < MathF.Min(g.MinX, g.MinX + off.x) - 0.1f
                            || og.MinY > MathF.Max(g.MaxY, g.MaxY + off.y) + 0.1f || og.MaxY < MathF.Min(g.MinY, g.MinY + off.y) - 0.1f)
                            continue;
                        pairs.Add((m, o));
                    }
                }
                // sub-steps short enough not to pass through thin floors
                float stepLen = MathF.Max(0.02f, 0.3f * thinnest);
                int n = pairs.Count == 0 ? 1 : Math.Clamp((int)MathF.Ceiling(Geo2D.Len(off) / stepLen), 1, 64);
                off = new Vector2(0f, 0f);
                for (int s = 0; s < n; s++)
                {
                    off = off + v * (dt / n);
                    if (pairs.Count > 0)
                        Resolve(pairs, ref off, ref v, moved);
                }
            }
            if ((k & RigidbodyConstraints2D.FreezePositionX) != 0) off.x = 0f;
            if ((k & RigidbodyConstraints2D.FreezePositionY) != 0) off.y = 0f;
            if (off.x != 0f || off.y != 0f)
                body.position = start + off;
            body.velocity = v;
            body.angularVelocity = w;
        }

        // Pushes the body (moved by off) out of its obstacles, deepest first, and takes the velocity
        // into them away (with friction along them and bounciness).
        static void Resolve(List<(Entry own, Entry other)> pairs, ref Vector2 off, ref Vector2 v, Dictionary<(Collider2D, Collider2D), Touch> moved)
        {
            var pts = new Vector2[2];
            for (int iter = 0; iter < 4; iter++)
            {
                float deepest = -1e-4f;
                (Entry own, Entry other) hit = default;
                Vector2 normal = new Vector2(0f, 0f);
                Vector2[] hitPoints = null;
                foreach ((Entry own, Entry other) p in pairs)
                {
                    if (Geo2D.BoxesApart(p.own.Geo, off, p.other.Geo, TouchSlop))
                        continue;
                    foreach (Shape a in p.other.C.StandInPieces(p.other.Geo))
                        foreach (Shape b in p.own.C.StandInPieces(p.own.Geo))
                            if (Contacts2D.Touch(a, b, off, out float sep, out Vector2 n, pts, out int count) && sep < deepest)
                            {
                                deepest = sep;
                                normal = n;
                                hit = p;
                                hitPoints = new Vector2[count];
                                Array.Copy(pts, hitPoints, count);
                            }
                }
                if (hitPoints == null)
                    return;
                off = off - normal * deepest;
                for (int i = 0; i < hitPoints.Length; i++)
                    hitPoints[i] = hitPoints[i] - normal * (deepest * 0.5f);

                // A hit changes only the linear velocity. No torque or spin comes from a contact,
                // unlike Unity's solver.
                float vn = Geo2D.Dot(v, normal);
                if (vn < 0f)
                {
                    Material(hit.own, hit.other, out float friction, out float bounce);
                    v = v + normal * (-vn * (1f + (-vn > 1f ? bounce : 0f)));
                    Vector2 vt = v - normal * Geo2D.Dot(v, normal);
                    float lt = Geo2D.Len(vt);
                    if (lt > 1e-9f)
                        v = v - vt * (MathF.Min(lt, friction * -vn) / lt);
                }
                moved[(hit.own.C, hit.other.C)] = new Touch
                {
                    A = hit.own.C, B = hit.other.C, BodyA = hit.own.Body, BodyB = hit.other.Body,
                    Normal = normal, Points = hitPoints, Separation = 0f
                };
            }
        }

        static void Material(Entry a, Entry b, out float friction, out float bounce)
        {
            PhysicsMaterial2D ma = a.C.sharedMaterial ?? (a.Body != null ? a.Body.sharedMaterial : null);
            PhysicsMaterial2D mb = b.C.sharedMaterial ?? (b.Body != null ? b.Body.sharedMaterial : null);
            float fa = ma != null ? ma.friction : 0.4f, fb = mb != null ? mb.friction : 0.4f;
            friction = MathF.Sqrt(MathF.Max(0f, fa * fb));
            bounce = MathF.Max(ma != null ? ma.bounciness : 0f, mb != null ? mb.bounciness : 0f);
        }

        // Which contact, if any, two live colliders whose boxes meet have.
        static void Classify(Entry e1, Entry e2, Dictionary<(Collider2D, Collider2D), Touch> collisions, Dictionary<(Collider2D, Collider2D), Touch> triggers)
        {
            if ((e1.Body == null && e2.Body == null) || (e1.Body != null && e1.Body == e2.Body))
                return;
            if (Ignored(e1.C, e2.C))
                return;
            if (e1.C.isTrigger || e2.C.isTrigger)
            {
                // as for solids, one side must be dynamic (or a kinematic body with full contacts)
                if (!e1.Dynamic && !e2.Dynamic && !FullKinematic(e1) && !FullKinematic(e2))
                    return;
                if (!Geo2D.Overlap(e1.Geo, e2.Geo))
                    return;
                bool order = e1.C.GetInstanceID() < e2.C.GetInstanceID();
                Entry a = order ? e1 : e2, b = order ? e2 : e1;
                triggers[(a.C, b.C)] = new Touch { A = a.C, B = b.C, BodyA = a.Body, BodyB = b.Body };
                return;
            }
            // solid: a dynamic body against one that is not; or a kinematic body with full contacts
            Entry self, other;
            // Two dynamic colliders get no contact and no collision message here, unlike Unity.
            if (e1.Dynamic != e2.Dynamic)
            {
                self = e1.Dynamic ? e1 : e2;
                other = e1.Dynamic ? e2 : e1;
            }
            else if (!e1.Dynamic && FullKinematic(e1))
            {
                self = e1; other = e2;
            }
            else if (!e1.Dynamic && FullKinematic(e2))
            {
                self = e2; other = e1;
            }
            else
                return;

            var pts = new Vector2[2];
            var points = new List<Vector2>();
            float best = float.PositiveInfinity;
            Vector2 normal = new Vector2(0f, 0f);
            foreach (Shape a in other.C.StandInPieces(other.Geo))
                foreach (Shape b in self.C.StandInPieces(self.Geo))
                    if (Contacts2D.Touch(a, b, new Vector2(0f, 0f), out float sep, out Vector2 n, pts, out int count) && sep <= TouchSlop)
                    {
                        for (int i = 0; i < count; i++)
                            points.Add(pts[i]);
                        if (sep < best)
                        {
                            best = sep;
                            normal = n;
                        }
                    }
            if (points.Count == 0)
                return;
            collisions[(self.C, other.C)] = new Touch
            {
                A = self.C, B = other.C, BodyA = self.Body, BodyB = other.Body,
                Normal = normal, Points = points.ToArray(), Separation = best
            };
        }

        static bool FullKinematic(Entry e)
        {
            return e.Body != null && e.Body.bodyType == RigidbodyType2D.Kinematic && e.Body.useFullKinematicContacts;
        }

        // ---- messages ----

        static void Dispatch(Dictionary<(Collider2D, Collider2D), Touch> collisions, Dictionary<(Collider2D, Collider2D), Touch> triggers)
        {
            var lastC = lastCollisions;
            var lastT = lastTriggers;
            lastCollisions = collisions;
            lastTriggers = triggers;
            // no stay messages between bodies asleep (or static), as in Unity
            foreach (KeyValuePair<(Collider2D, Collider2D), Touch> kv in collisions)
                if (!lastC.ContainsKey(kv.Key) || Awake(kv.Value))
                    SendCollision(lastC.ContainsKey(kv.Key) ? "OnCollisionStay2D" : "OnCollisionEnter2D", kv.Value, true);
            foreach (KeyValuePair<(Collider2D, Collider2D), Touch> kv in lastC)
                if (!collisions.ContainsKey(kv.Key))
                    SendCollision("OnCollisionExit2D", kv.Value, false);
            foreach (KeyValuePair<(Collider2D, Collider2D), Touch> kv in triggers)
                if (!lastT.ContainsKey(kv.Key) || Awake(kv.Value))
                    SendTrigger(lastT.ContainsKey(kv.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D", kv.Value);
            foreach (KeyValuePair<(Collider2D, Collider2D), Touch> kv in lastT)
                if (!triggers.ContainsKey(kv.Key))
                    SendTrigger("OnTriggerExit2D", kv.Value);
        }

        static bool Awake(Touch t)
        {
            return (t.BodyA != null && t.BodyA.bodyType != RigidbodyType2D.Static && !t.BodyA.StandInAsleep)
                || (t.BodyB != null && t.BodyB.bodyType != RigidbodyType2D.Static && !t.BodyB.StandInAsleep);
        }

        static void SendCollision(string message, Touch t, bool withContacts)
        {
            Send(t.A, t.BodyA, message, MakeCollision(t, true, withContacts));
            Send(t.B, t.BodyB, message, MakeCollision(t, false, withContacts));
        }

        static void SendTrigger(string message, Touch t)
        {
            Send(t.A, t.BodyA, message, t.B);
            Send(t.B, t.BodyB, message, t.A);
        }

        static Collision2D MakeCollision(Touch t, bool forA, bool withContacts)
        {
            Collider2D self = forA ? t.A : t.B, other = forA ? t.B : t.A;
            Rigidbody2D selfBody = forA ? t.BodyA : t.BodyB, otherBody = forA ? t.BodyB : t.BodyA;
            Vector2 normal = forA ? t.Normal : -t.Normal;
            var contacts = new ContactPoint2D[withContacts ? t.Points.Length : 0];
            for (int i = 0; i < contacts.Length; i++)
                contacts[i] = new ContactPoint2D
                {
                    standInPoint = t.Points[i], standInNormal = normal, standInSeparation = t.Separation,
                    standInCollider = other, standInOtherCollider = self
                };
            return new Collision2D
            {
                standInCollider = other, standInOtherCollider = self,
                standInRigidbody = otherBody, standInOtherRigidbody = selfBody,
                standInContacts = contacts,
                standInRelativeVelocity = Velocity(otherBody) - Velocity(selfBody)
            };
        }

        static Vector2 Velocity(Rigidbody2D body)
        {
            return body == null ? new Vector2(0f, 0f) : body.standInImpactVelocity;
        }

        // To the collider's GameObject and, when elsewhere, its body's.
        static void Send(Collider2D c, Rigidbody2D body, string message, object arg)
        {
            if (c == null)
                return;
            GameObject go = c.gameObject;
            if (go == null)
                return;
            Host.SendMessageTo(go, message, arg);
            if (body != null && body.gameObject != null && body.gameObject != go)
                Host.SendMessageTo(body.gameObject, message, arg);
        }
    }
}
