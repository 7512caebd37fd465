// A plain stand-in for the Unity engine's 2D physics, written from what the game's scripts call:
// bodies fall under gravity and stop on top of what they meet; nothing slides, turns or bounces.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4 }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        public bool simulated = true;
        public float mass = 1, drag, gravityScale = 1, angularVelocity;
        public Vector2 velocity, addedForce;
        public RigidbodyConstraints2D constraints;
        internal List<Collider2D> support = new List<Collider2D>();

        public void AddRelativeForce(Vector2 force) => addedForce += force;
        /// <summary>True while the body rests on something.</summary>
        public bool IsSleeping() => support.Count > 0;
    }

    public struct ContactFilter2D { }

    public struct ContactPoint2D
    {
        public Vector2 point;
        public Collider2D collider;
    }

    public class Collision2D
    {
        public ContactPoint2D[] contacts;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public abstract Bounds bounds { get; }
        internal bool Solid => enabled && gameObject.activeInHierarchy;

        /// <summary>Fills results with every other collider that overlaps this one, and returns their count.</summary>
        public int OverlapCollider(ContactFilter2D contactFilter, List<Collider2D> results)
        {
            results.Clear();
            if (Solid) results.AddRange(Engine.Live().OfType<Collider2D>().Where(c => c != this && c.Solid && Physics2D.Overlap(bounds, c.bounds)));
            return results.Count;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one, offset;

        /// <summary>The axis-aligned box at the object's position plus offset, size times scale; rotation is ignored.</summary>
        public override Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                return new Bounds(transform.position + Vector3.Scale(offset, scale), Vector3.Scale(size, scale));
            }
        }
    }

    public struct JointAngleLimits2D
    {
        public float min, max;
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public float breakForce = float.PositiveInfinity;
        /// <summary>The weight of the joint's body and of everything resting on it.</summary>
        public Vector2 reactionForce => new Vector2(0, Physics2D.Weight(GetComponent<Rigidbody2D>()));
        public Vector2 GetReactionForce(float timeStep) => reactionForce;
    }

    public class HingeJoint2D : Joint2D
    {
        public JointAngleLimits2D limits;
        public bool useLimits;
    }

    public class SpringJoint2D : Joint2D
    {
        public bool autoConfigureDistance;
        public float dampingRatio, frequency;
    }

    public static class Physics2D
    {
        private const float Gravity = 9.81f, Skin = 0.001f;

        internal static bool Overlap(Bounds a, Bounds b) =>
            a.min.x < b.max.x - Skin && b.min.x < a.max.x - Skin && a.min.y < b.max.y - Skin && b.min.y < a.max.y - Skin;

        private static List<Rigidbody2D> Bodies() => Engine.Live().OfType<Rigidbody2D>().Where(r => r.simulated).ToList();

        internal static float Weight(Rigidbody2D body)
        {
            var held = Engine.Tree(body.gameObject).ToList();
            return body.mass * Gravity * body.gravityScale + Bodies().Where(r => r != body && r.support.Any(c => held.Contains(c.gameObject))).Sum(Weight);
        }

        /// <summary>One step: a free dynamic body falls; on meeting a solid collider below it, it stops on top of it.</summary>
        internal static void Simulate()
        {
            var solid = Engine.Live().OfType<Collider2D>().Where(c => c.enabled && !c.isTrigger).ToList();
            foreach (var body in Bodies())
            {
                if (body.bodyType != RigidbodyType2D.Dynamic || body.gravityScale == 0 || body.GetComponent<Joint2D>()) continue;
                var own = body.GetComponentsInChildren<Collider2D>();
                var mine = own.Where(solid.Contains).ToList();
                body.velocity.y -= Gravity * body.gravityScale * Time.fixedDeltaTime;
                body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
                if (mine.Count == 0) continue;
                var box = mine[0].bounds;
                mine.ForEach(c => box.Encapsulate(c.bounds));
                var hit = solid.Where(c => !own.Contains(c) && c.bounds.center.y < box.center.y && mine.Any(m => Overlap(m.bounds, c.bounds))).ToList();
                var touched = hit.Except(body.support).ToList();
                body.support = hit;
                if (hit.Count == 0) continue;
                body.transform.position += new Vector3(0, hit.Max(c => c.bounds.max.y) - box.min.y, 0);
                body.velocity = Vector2.zero;
                foreach (var c in touched)
                {
                    // The contacts are the two ends of the shared edge.
                    var b = c.bounds;
                    var contacts = new[] { MathF.Max(box.min.x, b.min.x), MathF.Min(box.max.x, b.max.x) }
                        .Select(x => new ContactPoint2D { point = new Vector2(x, b.max.y), collider = c }).ToArray();
                    foreach (var mb in body.GetComponents<MonoBehaviour>()) Engine.Send(mb, "OnCollisionEnter2D", new Collision2D { contacts = contacts });
                }
            }
            // A joint whose reaction force exceeds its break force breaks: its object hears OnJointBreak2D, then the joint goes.
            foreach (var joint in Engine.Live().OfType<Joint2D>().Where(j => j.enabled && j.reactionForce.magnitude > j.breakForce).ToList())
            {
                foreach (var mb in joint.GetComponents<MonoBehaviour>()) Engine.Send(mb, "OnJointBreak2D");
                Object.Destroy(joint);
            }
        }
    }
}
