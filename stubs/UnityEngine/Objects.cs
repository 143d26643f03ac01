// Stand-in for the Unity engine: the object model (objects, game objects, components, transforms),
// written from the game's calls. Not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable CS0660, CS0661
namespace UnityEngine {
    public class Object {
        string ownName;
        internal bool destroyed;

        public virtual string name { get => ownName; set => ownName = value; }

        // The engine's null rules: a destroyed object is false and equals null.
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        /// <summary>
        /// Two different destroyed objects compare equal here, since a false left side reduces to
        /// !b, whereas Unity compares their instance IDs and finds them unequal.
        /// </summary>
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// Gives the bare name, whereas Unity's ToString adds the type in parentheses.
        /// </summary>
        public override string ToString() => name;

        /// <summary>
        /// Takes only a GameObject, whereas Unity's Destroy accepts any Object, components
        /// included, and an optional delay.
        /// </summary>
        public static void Destroy(GameObject o) => Engine.doomed.Add(o);

        /// <summary>
        /// Clones the whole hierarchy: new components take the original's public fields, references
        /// inside it point at the clones, lists are copied. The clone wakes at once when active.
        /// </summary>
        public static GameObject Instantiate(GameObject original) {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, null, map);
            copy.transform.position = original.transform.position;
            foreach (var pair in map) {
                if (pair.Key is Component c && c is not Transform) {
                    CopyFields(c, (Component)pair.Value, map);
                }
            }
            Engine.Wake(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject o, Transform parent, Dictionary<Object, Object> map) {
            // Each clone keeps its original's name, whereas Unity appends "(Clone)" to the root
            // copy's name.
            var c = new GameObject(o.name) { layer = o.layer, self = o.self };
            c.transform.SetParent(parent);
            c.transform.localPosition = o.transform.localPosition;
            c.transform.localAngle = o.transform.localAngle;
            map[o] = c;
            map[o.transform] = c.transform;
            foreach (Component comp in o.components.Skip(1)) {
                map[comp] = c.Attach((Component)Activator.CreateInstance(comp.GetType()));
            }
            foreach (Transform child in o.transform.children) {
                CopyTree(child.gameObject, c.transform, map);
            }
            return c;
        }

        static object Mapped(object v, Dictionary<Object, Object> map) =>
            v is Object o && map.TryGetValue(o, out Object m) ? m : v;

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
            // Only public instance fields are copied; private serialized fields, arrays and nested
            // serializable objects keep the new component's defaults, whereas Unity's Instantiate
            // copies all serialized data.
            foreach (var f in from.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)) {
                object v = f.GetValue(from);
                if (v is IList list && f.FieldType.IsGenericType) {
                    var copy = (IList)Activator.CreateInstance(f.FieldType);
                    foreach (object e in list) {
                        copy.Add(Mapped(e, map));
                    }
                    v = copy;
                } else if (!(v == null || v is Object || v is string || f.FieldType.IsValueType)) {
                    continue;
                }
                f.SetValue(to, Mapped(v, map));
            }
            if (from is Behaviour b) {
                ((Behaviour)to).enabled = b.enabled;
            }
        }
    }

    public class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool self = true;
        public int layer;
        public Transform transform { get; }

        public GameObject(string name = "GameObject") {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Engine.objects.Add(this);
        }

        public bool activeSelf => self;
        public bool activeInHierarchy => self && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) {
            bool was = activeInHierarchy;
            // Turning an object off sends nothing here, whereas Unity calls OnDisable on its
            // enabled scripts.
            self = value;
            if (!was && activeInHierarchy) {
                Engine.Wake(this);
            }
        }

        internal Component Attach(Component c) {
            c.go = this;
            components.Add(c);
            return c;
        }

        /// <summary>
        /// For the host's scene builder: the scene wakes once it is built.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive) {
            if (!includeInactive && !activeInHierarchy) {
                return;
            }
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children) {
                child.gameObject.Collect(found, includeInactive);
            }
        }

        public T GetComponentInParent<T>() {
            for (Transform t = transform; t is not null; t = t.parent) {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) {
                    return c;
                }
            }
            return default;
        }
    }

    public class Component : Object {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component {
        bool on = true;
        public bool enabled {
            get => on;
            // Disabling sends no OnDisable here, whereas Unity calls it when a script on an active
            // object is disabled.
            set {
                bool was = on;
                on = value;
                if (value && !was) {
                    Enabled();
                }
            }
        }
        public bool isActiveAndEnabled => on && go.activeInHierarchy;
        internal virtual void Enabled() { }
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        internal override void Enabled() {
            if (awoken && go.activeInHierarchy) {
                Engine.Send(this, "OnEnable");
            }
        }
    }

    /// <summary>
    /// Place in the parent's frame and a z rotation in degrees; no scale.
    /// </summary>
    public class Transform : Component {
        Transform up;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public float localAngle;

        public Transform parent { get => up; set => SetParent(value); }

        public float angle {
            get => up is null ? localAngle : up.angle + localAngle;
            set => localAngle = up is null ? value : value - up.angle;
        }

        public Vector3 position {
            get => up is null ? localPosition : up.position + Rotate(localPosition, up.angle);
            set => localPosition = up is null ? value : Rotate(value - up.position, -up.angle);
        }

        public void SetParent(Transform p) {
            Vector3 at = position;
            float a = angle;
            up?.children.Remove(this);
            up = p;
            up?.children.Add(this);
            position = at;
            angle = a;
        }

        /// <summary>
        /// "A/B" paths; finds inactive children too.
        /// </summary>
        public Transform Find(string path) {
            Transform t = this;
            foreach (string part in path.Split('/')) {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t is null) {
                    return null;
                }
            }
            return t;
        }

        public Vector3 InverseTransformPoint(Vector3 p) => Rotate(p - position, -angle);

        internal static Vector3 Rotate(Vector3 v, float degrees) {
            float r = degrees * Mathf.Deg2Rad, c = MathF.Cos(r), s = MathF.Sin(r);
            return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }
    }

    public class TextAreaAttribute : Attribute {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }
}
