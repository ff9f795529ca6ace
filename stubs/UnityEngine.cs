// Stand-in for the Unity engine (namespace UnityEngine), which cannot run here. It holds only the
// members that src/ and the host example call, doing with them what Unity does: objects and
// components, the life cycle (Awake, OnEnable, Start, Update), coroutines, Invoke, Destroy and
// scene loads, run one frame at a time by Engine.Step. What a player would see or hear and no
// value shows (a sound, particles, an address opened, quality set, quit, a scene load) is printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

    /// <summary>
    /// The host's side of the engine: the objects of the running scenes, the frame loop and the
    /// registered scene builders.
    /// </summary>
    public static class Engine {
        public const float frameTime = 0.02f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static string activeScene;
        static string pendingScene;
        static bool loading;
        static double time;
        static int frame;
        static List<Coroutine> routines = new List<Coroutine>();
        static List<(double due, Component owner, Action act)> timers = new List<(double, Component, Action)>();
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Reset() {
            objects.Clear(); routines.Clear(); timers.Clear(); scenes.Clear(); PlayerPrefs.values.Clear();
            activeScene = pendingScene = null; time = 0; Time.timeScale = 1; AudioListener.volume = 1;
            Advertisements.Advertisement.result = Advertisements.ShowResult.Finished;
            Purchasing.StandInStore.paid = false;
        }

        public static void AddScene(string name, Action build) => scenes[name] = build;

        /// <summary>Every component of type T in the scene, active or not, prefabs left out.</summary>
        public static List<T> Find<T>() =>
            objects.Where(o => !o.isPrefab).SelectMany(o => o.components.OfType<T>()).ToList();

        internal static void LoadScene(string name) {
            Console.WriteLine("load scene: " + name);
            pendingScene = name;
        }

        /// <summary>One frame: a pending scene load, Start, Update, coroutines, Invoke and Destroy.</summary>
        public static void Step() {
            if (pendingScene != null) {
                foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.keep).ToList()) {
                    Remove(go);
                }
                activeScene = pendingScene;
                pendingScene = null;
                int first = objects.Count;
                loading = true;
                scenes[activeScene]();
                loading = false;
                foreach (GameObject go in objects.Skip(first).Where(o => o.transform.parent == null).ToList()) {
                    Activate(go);
                }
            }
            frame++;
            Time.deltaTime = frameTime * Time.timeScale;
            time += Time.deltaTime;
            foreach (MonoBehaviour b in Running()) {
                if (!b.started) {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in Running()) {
                if (b.started) {
                    Call(b, "Update");
                }
            }
            foreach (Coroutine c in routines.ToList()) {
                if (!routines.Contains(c)) {
                    continue;
                }
                if (c.owner.gameObject.destroyed || !c.owner.gameObject.activeInHierarchy) {
                    routines.Remove(c);
                }
                else if (frame > c.frame && time >= c.resumeAt - 1e-6) {
                    Advance(c);
                }
            }
            for (var t = timers.FirstOrDefault(x => x.due <= time + 1e-6); t.act != null; t = timers.FirstOrDefault(x => x.due <= time + 1e-6)) {
                timers.Remove(t);
                if (!t.owner.gameObject.destroyed) {
                    t.act();
                }
            }
            Input.keyDown = KeyCode.None;
            Input.mouseDown = false;
        }

        static List<MonoBehaviour> Running() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components)
            .OfType<MonoBehaviour>().Where(b => b.enabled && b.awoken).ToList();

        internal static void Activate(GameObject go) {
            if (loading || !go.activeInHierarchy) {
                return;
            }
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList()) {
                if (!b.awoken) {
                    b.awoken = true;
                    Call(b, "Awake");
                }
                if (b.enabled) {
                    Call(b, "OnEnable");
                }
            }
            foreach (Transform child in go.transform.children.ToList()) {
                Activate(child.gameObject);
            }
        }

        internal static void Remove(GameObject go) {
            go.destroyed = true;
            objects.Remove(go);
            go.transform.parent = null;
            foreach (Transform child in go.transform.children.ToList()) {
                Remove(child.gameObject);
            }
        }

        internal static void Call(Component target, string name, params object[] args) {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo m)) {
                m = methods[(type, name)] = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            if (m == null) {
                return;
            }
            try {
                m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e) {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            var c = new Coroutine { owner = owner, routine = routine };
            routines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c) => routines.Remove(c);

        static void Advance(Coroutine c) {
            if (!c.routine.MoveNext()) {
                routines.Remove(c);
                return;
            }
            c.frame = frame;
            // Any yielded value other than WaitForSeconds resumes on the next frame, so a yielded
            // coroutine is not waited for as it is in Unity.
            c.resumeAt = c.routine.Current is WaitForSeconds w ? time + w.seconds : time;
        }

        internal static void After(float seconds, Component owner, Action act) => timers.Add((time + seconds, owner, act));

        internal static GameObject Clone(GameObject original, Transform parent) {
            var go = new GameObject(parent == null ? original.name + "(Clone)" : original.name) { tag = original.tag };
            go.activeSelf = original.activeSelf;
            go.transform.position = original.transform.position;
            go.transform.rotation = original.transform.rotation;
            go.transform.localScale = original.transform.localScale;
            go.transform.parent = parent;
            foreach (Component c in original.components.Skip(1)) {
                // A shallow copy: fields that point at objects or components of the original still
                // point there, unlike Unity's Instantiate, which redirects references inside the
                // copied hierarchy to the copies.
                Component copy = c.Copy();
                copy.gameObject = go;
                if (copy is MonoBehaviour b) {
                    b.awoken = b.started = false;
                }
                go.components.Add(copy);
            }
            foreach (Transform child in original.transform.children) {
                Clone(child.gameObject, go.transform);
            }
            return go;
        }
    }

    public class Object {
        public virtual string name { get; set; }

        public static GameObject Instantiate(GameObject original) {
            GameObject go = Engine.Clone(original, null);
            Engine.Activate(go);
            return go;
        }

        public static void Destroy(Object obj, float t = 0f) {
            var go = (GameObject)obj;
            // Runs in a later timer pass of Engine.Step. A component passed in fails the cast, and
            // no OnDisable or OnDestroy is called, unlike Unity, which destroys just that
            // component and calls both.
            Engine.After(t, go.transform, () => Engine.Remove(go));
        }

        /// <summary>
        /// Only a GameObject is accepted here; Unity also takes a component and keeps its object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).keep = true;

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool keep;
        internal bool destroyed;

        public GameObject(string name) {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Prefabs are kept under an inactive root named "Prefabs", outside the scene's play.</summary>
        internal bool isPrefab => transform.parent == null ? name == "Prefabs" : transform.parent.gameObject.isPrefab;

        /// <summary>A deactivated body leaves the physics and comes back at rest, as in Unity.</summary>
        public void SetActive(bool value) {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!value && GetComponent<Rigidbody>() is Rigidbody body) {
                body.velocity = Vector3.zero;
            }
            // Showing the object wakes its scripts, but hiding it calls no OnDisable, unlike
            // Unity.
            if (!was) {
                Engine.Activate(this);
            }
        }

        public T AddComponent<T>() where T : Component, new() {
            // No Awake or OnEnable runs here, unlike Unity on an active object; the component
            // wakes only when its object is next activated.
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>Calls the method on every script of this object that has it, private ones too.</summary>
        public void SendMessage(string methodName, object value) {
            // A method found on no script is skipped silently, where Unity logs an error for a
            // message with no receiver.
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) {
                Engine.Call(b, methodName, value);
            }
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component {
        /// <summary>
        /// A plain field: changing it calls neither OnEnable nor OnDisable, unlike Unity's
        /// property, though Engine.Step checks it before Start and Update.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);

        public void Invoke(string methodName, float time) => Engine.After(time, this, () => Engine.Call(this, methodName));

        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent {
            get => parentTransform;
            set {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Transform GetChild(int index) => children[index];

        public Vector3 forward => rotation * new Vector3(0, 0, 1);

        public void Rotate(float xAngle, float yAngle, float zAngle) => rotation = rotation * Quaternion.Euler(xAngle, yAngle, zAngle);
    }

    public class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal double resumeAt;
    }

    public class WaitForSeconds {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Quaternion {
        System.Numerics.Quaternion q;
        public static Quaternion identity => new Quaternion { q = System.Numerics.Quaternion.Identity };
        const float toRadians = MathF.PI / 180f;

        /// <summary>Unity's order: z, then x, then y, which is System.Numerics' roll, pitch, yaw.</summary>
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion { q = System.Numerics.Quaternion.CreateFromYawPitchRoll(y * toRadians, x * toRadians, z * toRadians) };

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) =>
            new Quaternion { q = System.Numerics.Quaternion.Slerp(a.q, b.q, Math.Clamp(t, 0f, 1f)) };

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { q = a.q * b.q };

        public static Vector3 operator *(Quaternion a, Vector3 v) {
            var r = System.Numerics.Vector3.Transform(new System.Numerics.Vector3(v.x, v.y, v.z), a.q);
            return new Vector3(r.X, r.Y, r.Z);
        }
    }

    public class Rigidbody : Component {
        public Vector3 velocity;
        /// <summary>
        /// A plain value here: nothing damps the velocity with it, and nothing moves the position
        /// by the velocity, unlike Unity's physics.
        /// </summary>
        public float drag;

        /// <summary>A force over one physics step of 0.02 s on a mass of 1.</summary>
        public void AddForce(Vector3 force) => velocity = velocity + force * 0.02f;
    }

    public class Collider : Component { }

    public struct ContactPoint {
        public Collider otherCollider;
    }

    public class Collision {
        public GameObject gameObject;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts;
    }

    public enum KeyCode { None, L, O, P }

    /// <summary>Set by the host for one frame (keys, mouse button down) or while held.</summary>
    public static class Input {
        public static KeyCode keyDown;
        public static bool mouseDown;
        public static bool mouseHeld;
        public static Vector3 mousePosition;
        public static bool GetKeyDown(KeyCode key) => keyDown == key;
        /// <summary>
        /// The button number is ignored, so every button reads the same flags, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => mouseDown;
        public static bool GetMouseButton(int button) => mouseHeld;
    }

    public static class Time {
        public static float deltaTime;
        public static float timeScale = 1;
    }

    /// <summary>Saved values, kept in memory.</summary>
    public static class PlayerPrefs {
        internal static Dictionary<string, int> values = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static bool HasKey(string key) => values.ContainsKey(key);
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour {
        public float volume = 1;
        public void PlayOneShot(AudioClip clip) => Console.WriteLine($"sound: {clip.name} (volume {volume * AudioListener.volume})");
    }

    public static class AudioListener {
        public static float volume = 1;
    }

    public class ParticleSystem : Component {
        public void Play() => Console.WriteLine("particles: " + name);
    }

    public class Texture : Object { }

    public class Sprite : Object { }

    public class Material : Object {
        public Texture mainTexture;
    }

    public class Animator : Behaviour {
        /// <summary>
        /// An empty body: no animator state is reset, unlike Unity.
        /// </summary>
        public void Rebind() { }
    }

    public static class SleepTimeout {
        public const int NeverSleep = -1;
    }

    public static class Screen {
        public static int sleepTimeout;
    }

    public static class QualitySettings {
        public static void SetQualityLevel(int index) => Console.WriteLine("quality level: " + index);
    }

    public static class Application {
        /// <summary>
        /// Settable here, while Unity's is read-only at run time.
        /// </summary>
        public static string identifier;
        public static void OpenURL(string url) => Console.WriteLine("open: " + url);
        public static void Quit() => Console.WriteLine("quit");
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    public static class Random {
        static System.Random random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Mathf {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public class SpaceAttribute : Attribute { }

    public class HideInInspector : Attribute { }
}
