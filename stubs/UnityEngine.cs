// Stand-in for the Unity engine's core (UnityEngine): a plain scene of GameObjects and behaviours
// that the host steps frame by frame. Not a rebuild: no physics, no rendering, no sound out; world
// transform values equal local ones. Only the members that the game, the host and the tests call.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        private string objectName = string.Empty;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static T Instantiate<T>(T original) where T : Object {
            // Only a GameObject can be copied here: a component or other Object throws an invalid
            // cast, unlike Unity, which copies the component's whole GameObject and returns the
            // copy's component.
            return (T)(object)((GameObject)(object)original).Clone();
        }

        /// <summary>
        /// The first component of that type on an active object, or on any with includeInactive.
        /// </summary>
        public static Object FindObjectOfType(System.Type type, bool includeInactive) {
            foreach (GameObject o in Engine.objects) {
                Component found = includeInactive || o.activeInHierarchy ? o.components.Find(c => type.IsInstanceOfType(c)) : null;
                if (found != null) {
                    return found;
                }
            }
            return null;
        }
    }

    public sealed class HideInInspector : System.Attribute {
    }

    /// <summary>
    /// The stand-in's own entry for the host and the tests: runs frames and empties the scene.
    /// </summary>
    public static class Engine {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>
        /// Start once on each active behaviour before its first Update, then Update on each, then the tweens.
        /// </summary>
        public static void RunFrame(float seconds) {
            Time.deltaTime = seconds * Time.timeScale;
            List<MonoBehaviour> live = behaviours.FindAll(b => b.gameObject.activeInHierarchy);
            foreach (MonoBehaviour b in live) {
                if (!b.started && b.gameObject.activeInHierarchy) {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in live) {
                if (b.gameObject.activeInHierarchy) {
                    Call(b, "Update");
                }
            }
            DG.Tweening.DOTween.Step(Time.deltaTime);
        }

        public static void Clear() {
            objects.Clear();
            behaviours.Clear();
            DG.Tweening.DOTween.Clear();
            Time.timeScale = 1;
            Input.mousePressed = false;
        }

        internal static void Call(MonoBehaviour b, string method, params object[] args) {
            string key = b.GetType().FullName + "." + method;
            MethodInfo info;
            if (!methods.TryGetValue(key, out info)) {
                info = b.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                methods[key] = info;
            }
            if (info == null) {
                return;
            }
            try {
                // A Start written as an IEnumerator only has its iterator made and dropped here,
                // so its body never runs, unlike Unity, which runs such a Start as a coroutine.
                info.Invoke(b, info.GetParameters().Length == 0 ? null : args);
            } catch (TargetInvocationException e) {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>
        /// Runs a change, then calls Awake, OnEnable or OnDisable where activeInHierarchy changed.
        /// </summary>
        internal static void ChangeActivation(GameObject root, System.Action change) {
            List<GameObject> tree = new List<GameObject>();
            root.Collect(tree);
            List<bool> before = tree.ConvertAll(o => o.activeInHierarchy);
            change();
            for (int i = 0; i < tree.Count; i++) {
                bool now = tree[i].activeInHierarchy;
                if (now == before[i]) {
                    continue;
                }
                foreach (Component c in tree[i].components.ToArray()) {
                    if (c is MonoBehaviour) {
                        Wake((MonoBehaviour)c, now);
                    }
                }
            }
        }

        internal static void Wake(MonoBehaviour b, bool enable) {
            if (enable && !b.awoken) {
                b.awoken = true;
                Call(b, "Awake");
            }
            Call(b, enable ? "OnEnable" : "OnDisable");
        }
    }

    public class GameObject : Object {
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name) {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) {
            Engine.ChangeActivation(this, () => active = value);
        }

        public bool CompareTag(string value) {
            return tag == value;
        }

        public T GetComponent<T>() {
            foreach (Component c in components) {
                if (c is T) {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        /// <summary>
        /// A RectTransform takes the place of the plain Transform, with its parent and children.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() {
            T component = new T();
            if (component is RectTransform) {
                RectTransform rect = component as RectTransform;
                Transform old = transform;
                rect.localPosition = old.localPosition;
                rect.localScale = old.localScale;
                rect.parent = old.parent;
                if (old.parent != null) {
                    old.parent.children[old.parent.children.IndexOf(old)] = rect;
                }
                rect.children = old.children;
                rect.children.ForEach(child => child.parent = rect);
                components.Remove(old);
                transform = rect;
                Attach(rect);
                return component;
            }
            Attach(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null) {
                Engine.behaviours.Add(behaviour);
                if (activeInHierarchy) {
                    Engine.Wake(behaviour, true);
                }
            }
            return component;
        }

        /// <summary>
        /// Calls the method of that name, public or not, on this object's behaviours.
        /// </summary>
        public void SendMessage(string methodName, object value) {
            // Nothing happens when no behaviour has the method, unlike Unity's default, which logs
            // an error when no component receives the message.
            foreach (Component c in components.ToArray()) {
                if (c is MonoBehaviour) {
                    Engine.Call((MonoBehaviour)c, methodName, value);
                }
            }
        }

        /// <summary>
        /// The active object of that name, or null.
        /// </summary>
        public static GameObject Find(string name) {
            // Only whole names match, unlike Unity, whose Find also takes a path with slashes such
            // as "Parent/Child".
            return Engine.objects.Find(o => o.name == name && o.activeInHierarchy);
        }

        private void Attach(Component c) {
            c.gameObject = this;
            components.Add(c);
        }

        internal void Collect(List<GameObject> tree) {
            tree.Add(this);
            foreach (Transform child in transform.children) {
                child.gameObject.Collect(tree);
            }
        }

        /// <summary>
        /// Copies the object with its children and components. UnityEvent fields start empty, as
        /// Unity copies no runtime listeners.
        /// </summary>
        internal GameObject Clone() {
            // The copy keeps the original's name, where Unity appends "(Clone)". The shallow Copy
            // also leaves fields that point into the original hierarchy still pointing there,
            // where Unity points them at the matching parts of the copy.
            GameObject copy = new GameObject(name);
            copy.tag = tag;
            copy.active = active;
            copy.components.Clear();
            foreach (Component c in components) {
                Component cc = c.Copy();
                copy.Attach(cc);
                if (cc is Transform) {
                    copy.transform = (Transform)cc;
                    copy.transform.parent = null;
                    copy.transform.children = new List<Transform>();
                }
                foreach (FieldInfo f in cc.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)) {
                    if (f.FieldType == typeof(Events.UnityEvent)) {
                        f.SetValue(cc, new Events.UnityEvent());
                    }
                }
            }
            foreach (Transform child in transform.children) {
                child.gameObject.Clone().transform.SetParent(copy.transform);
            }
            foreach (Component c in copy.components) {
                MonoBehaviour behaviour = c as MonoBehaviour;
                if (behaviour != null) {
                    behaviour.awoken = behaviour.started = false;
                    Engine.behaviours.Add(behaviour);
                    if (copy.activeInHierarchy) {
                        Engine.Wake(behaviour, true);
                    }
                }
            }
            return copy;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }

        public bool CompareTag(string value) {
            return gameObject.CompareTag(value);
        }

        internal Component Copy() {
            return (Component)MemberwiseClone();
        }
    }

    public class MonoBehaviour : Component {
        internal bool awoken, started;
    }

    public class Transform : Component {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.Euler(0, 0, 0);
        public Vector3 localScale = Vector3.one;
        internal List<Transform> children = new List<Transform>();

        public Transform parent { get; internal set; }
        public Vector3 position { get { return localPosition; } set { localPosition = value; } }
        public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) {
            return children[index];
        }

        public void SetParent(Transform value) {
            Engine.ChangeActivation(gameObject, () => {
                if (parent != null) {
                    parent.children.Remove(this);
                }
                parent = value;
                if (value != null) {
                    value.children.Add(this);
                }
            });
        }
    }

    public class RectTransform : Transform {
        public Vector2 anchoredPosition;
        public Vector2 anchorMin;
        public Vector2 anchorMax = Vector2.one;
    }

    public static class Time {
        public static float deltaTime;
        public static float timeScale = 1;
    }

    public static class Screen {
        /// <summary>
        /// This is a fixed portrait size, unlike Unity, which reports the real screen or window.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    /// <summary>
    /// Kept in memory for the run.
    /// </summary>
    public static class PlayerPrefs {
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue = 0) {
            string value;
            return values.TryGetValue(key, out value) ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value) {
            values[key] = value.ToString();
        }

        public static string GetString(string key, string defaultValue = "") {
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value) {
            values[key] = value;
        }

        public static void Save() {
        }

        public static void DeleteAll() {
            values.Clear();
        }
    }

    public static class Debug {
        public static void Log(object message) {
            System.Console.WriteLine(message);
        }
    }

    public static class Handheld {
        public static void Vibrate() {
            Debug.Log("vibrate");
        }
    }

    /// <summary>
    /// The host sets the pointer: mousePressed holds button 0 down.
    /// </summary>
    public static class Input {
        public static Vector3 mousePosition;
        public static bool mousePressed;

        public static bool GetMouseButton(int button) {
            return button == 0 && mousePressed;
        }
    }

    public static class Random {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// The value here runs from 0 to just under 1, and Range(float) never reaches max, while
        /// Unity includes the upper end in both. rotation here is three uniform Euler angles,
        /// which, unlike Unity's Random.rotation, is not uniform over all rotations.
        /// </summary>
        public static float value { get { return (float)random.NextDouble(); } }
        public static Quaternion rotation { get { return Quaternion.Euler(Range(0, 360f), Range(0, 360f), Range(0, 360f)); } }

        public static float Range(float min, float max) {
            return min + value * (max - min);
        }

        public static int Range(int min, int max) {
            return random.Next(min, max);
        }
    }

    public static class Mathf {
        public static float Min(float a, float b) {
            return a < b ? a : b;
        }

        public static float Abs(float f) {
            return f < 0 ? -f : f;
        }

        public static float Clamp(float value, float min, float max) {
            return value < min ? min : value > max ? max : value;
        }

        public static int CeilToInt(float f) {
            return (int)System.Math.Ceiling(f);
        }

        /// <summary>
        /// t is not clamped here, unlike Unity's Mathf.Lerp, which clamps it to 0..1. So Lerp(0,
        /// 10, 2) gives 20 here and 10 in Unity, and Color.Lerp below inherits this, though Unity
        /// clamps there too.
        /// </summary>
        public static float Lerp(float a, float b, float t) {
            return a + (b - a) * t;
        }
    }

    public struct Vector2 {
        public float x, y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static Vector2 one { get { return new Vector2(1, 1); } }

        public static implicit operator Vector3(Vector2 v) {
            return new Vector3(v.x, v.y, 0);
        }

        public static implicit operator Vector2(Vector3 v) {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public float sqrMagnitude { get { return x * x + y * y + z * z; } }

        public static Vector3 operator +(Vector3 a, Vector3 b) {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b) {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float f) {
            return new Vector3(a.x * f, a.y * f, a.z * f);
        }

        public override string ToString() {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z);
        }
    }

    /// <summary>
    /// Holds the Euler angles as they were given.
    /// </summary>
    public struct Quaternion {
        /// <summary>
        /// The angles come back exactly as set. After a turn to 3 * 360 + 240 = 1320 degrees, x
        /// reads 1320, where Unity reads back an equivalent set of angles within 0..360.
        /// </summary>
        public Vector3 eulerAngles;

        public static Quaternion Euler(Vector3 euler) {
            return new Quaternion() { eulerAngles = euler };
        }

        public static Quaternion Euler(float x, float y, float z) {
            return Euler(new Vector3(x, y, z));
        }
    }

    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color Lerp(Color x, Color y, float t) {
            return new Color(Mathf.Lerp(x.r, y.r, t), Mathf.Lerp(x.g, y.g, t), Mathf.Lerp(x.b, y.b, t), Mathf.Lerp(x.a, y.a, t));
        }
    }

    public struct GradientColorKey {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time) {
            this.color = color;
            this.time = time;
        }
    }

    /// <summary>
    /// Blends between its colour keys, which are in time order.
    /// </summary>
    public class Gradient {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];

        public Color Evaluate(float time) {
            for (int i = 1; i < colorKeys.Length; i++) {
                if (time <= colorKeys[i].time) {
                    GradientColorKey from = colorKeys[i - 1], to = colorKeys[i];
                    return Color.Lerp(from.color, to.color, Mathf.Clamp((time - from.time) / (to.time - from.time), 0, 1));
                }
            }
            return colorKeys.Length > 0 ? colorKeys[colorKeys.Length - 1].color : new Color(1, 1, 1);
        }
    }
}
