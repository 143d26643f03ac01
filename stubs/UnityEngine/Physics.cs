// Stand-in for the Unity engine: plain 2D physics (bodies, box triggers, three joints), written
// from the game's calls. Not the engine itself: no gravity and no collisions, only triggers.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component {
        public Vector2 velocity;
        public float angularVelocity, mass = 1, drag, angularDrag;
        public bool isKinematic;
        Vector2 force;
        float torque;
        Vector2? target;

        public Vector2 position {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
        public float rotation { get => transform.angle; set => transform.angle = value; }

        public void MovePosition(Vector2 p) => target = p;
        public void AddTorque(float t) => torque += t;

        /// <summary>
        /// The force is given in the body's own axes.
        /// </summary>
        public void AddRelativeForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force) {
            f = Transform.Rotate(f, rotation);
            if (mode == ForceMode2D.Impulse) {
                velocity += f / mass;
            } else {
                force += f;
            }
        }

        internal void Step(float dt) {
            if (target is Vector2 p) {
                position = p;
                target = null;
            } else {
                if (!isKinematic) {
                    velocity = (velocity + force * (dt / mass)) * (1 / (1 + dt * drag));
                    // Torque is divided by mass, whereas Unity divides it by the body's rotational
                    // inertia.
                    angularVelocity = (angularVelocity + torque / mass * Mathf.Rad2Deg * dt) / (1 + dt * angularDrag);
                }
                position += velocity * dt;
                rotation += angularVelocity * dt;
            }
            force = Vector2.zero;
            torque = 0;
        }
    }

    public class Collider2D : Behaviour {
        public bool isTrigger;
        public Vector2 size = Vector2.one;

        /// <summary>
        /// An axis-aligned box at the object's place, flat in z.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, new Vector3(size.x, size.y, 0));
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal bool Overlaps(Collider2D o) {
            Bounds a = bounds, b = o.bounds;
            // These boxes ignore the object's rotation, whereas Unity's collider bounds enclose
            // the rotated shape.
            return a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y;
        }

        internal bool Contains(Vector2 p) {
            Bounds a = bounds;
            return p.x >= a.min.x && p.x <= a.max.x && p.y >= a.min.y && p.y <= a.max.y;
        }
    }

    public class BoxCollider2D : Collider2D { }

    public class Joint2D : Behaviour {
        public Rigidbody2D connectedBody;
        internal Rigidbody2D body => GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Keeps its body at the offset it had to the connected body (or the world) when connected.
    /// </summary>
    public class FixedJoint2D : Joint2D {
        bool held;
        Rigidbody2D heldTo;
        Vector2 offset;
        internal int step;

        internal override void Enabled() => held = false;

        /// <summary>
        /// Only position and velocity are held and the angle is left free, whereas Unity's
        /// FixedJoint2D also keeps the relative rotation.
        /// </summary>
        internal void Hold() {
            Vector2 at = connectedBody ? connectedBody.position : Vector2.zero;
            if (!held || heldTo != connectedBody) {
                held = true;
                heldTo = connectedBody;
                offset = body.position - at;
            }
            body.position = at + offset;
            body.velocity = connectedBody ? connectedBody.velocity : Vector2.zero;
            body.angularVelocity = 0;
        }
    }

    /// <summary>
    /// Puts the connected body's anchor on this body, so that it follows it.
    /// </summary>
    public class SpringJoint2D : Joint2D {
        public Vector2 connectedAnchor;
        public float frequency;

        /// <summary>
        /// frequency is never read: the connected body is moved rigidly onto the anchor each step,
        /// whereas Unity's SpringJoint2D pulls it with a damped spring toward a distance.
        /// </summary>
        internal void Pull(float dt) {
            Vector2 to = body.position - (Vector2)Transform.Rotate(connectedAnchor, connectedBody.rotation);
            connectedBody.velocity = (to - connectedBody.position) / dt;
            connectedBody.position = to;
        }
    }

    /// <summary>
    /// Lets its body move only along the axis at angle degrees from where it started.
    /// </summary>
    public class SliderJoint2D : Joint2D {
        public float angle;
        public float jointTranslation { get; private set; }
        Vector2? origin;

        internal void Slide() {
            origin ??= body.position;
            Vector2 axis = Transform.Rotate(new Vector3(1, 0), angle);
            jointTranslation = Vector2.Dot(body.position - origin.Value, axis);
            body.position = origin.Value + axis * jointTranslation;
            body.velocity = axis * Vector2.Dot(body.velocity, axis);
        }
    }

    public static class Physics2D {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static int steps;

        internal static void Step(float dt) {
            var active = Engine.objects.Where(o => o.activeInHierarchy && !Engine.Doomed(o)).ToList();
            List<T> All<T>() where T : Behaviour => active.SelectMany(o => o.components.OfType<T>()).Where(c => c.enabled).ToList();
            var springs = All<SpringJoint2D>().Where(j => j.connectedBody).ToList();
            foreach (Rigidbody2D b in active.SelectMany(o => o.components.OfType<Rigidbody2D>()).ToList()) {
                if (!springs.Any(j => j.connectedBody == b)) {
                    b.Step(dt);
                }
            }
            foreach (SpringJoint2D j in springs) {
                j.Pull(dt);
            }
            foreach (SliderJoint2D j in All<SliderJoint2D>()) {
                j.Slide();
            }
            steps++;
            foreach (FixedJoint2D j in All<FixedJoint2D>()) {
                Hold(j);
            }

            var colliders = All<Collider2D>();
            var bodies = colliders.Select(c => c.attachedRigidbody).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++) {
                for (int k = i + 1; k < colliders.Count; k++) {
                    Collider2D a = colliders[i], b = colliders[k];
                    if ((a.isTrigger || b.isTrigger) && bodies[i] != bodies[k] && a.Overlaps(b)) {
                        now.Add((a, b));
                        Tell(a, b, touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
                    }
                }
            }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p))) {
                Tell(a, b, "OnTriggerExit2D");
            }
            touching = now;
        }

        /// <summary>
        /// A stack is held from the bottom up, so each item follows its surface's new place.
        /// </summary>
        static void Hold(FixedJoint2D j) {
            if (j.step == steps) {
                return;
            }
            j.step = steps;
            FixedJoint2D below = j.connectedBody ? j.connectedBody.GetComponent<FixedJoint2D>() : null;
            if (below && below.isActiveAndEnabled) {
                Hold(below);
            }
            j.Hold();
        }

        static void Tell(Collider2D a, Collider2D b, string message) {
            Send(a, b, message);
            Send(b, a, message);
        }

        /// <summary>
        /// To the collider's object, and to the object holding its body when that is another.
        /// </summary>
        static void Send(Collider2D to, Collider2D other, string message) {
            var targets = new List<GameObject> { to.gameObject };
            Rigidbody2D body = to.attachedRigidbody;
            if (body && body.gameObject != to.gameObject) {
                targets.Add(body.gameObject);
            }
            foreach (MonoBehaviour m in targets.SelectMany(t => t.components.OfType<MonoBehaviour>()).ToList()) {
                Engine.Send(m, message, other);
            }
        }
    }
}
