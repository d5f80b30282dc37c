// Stand-in for the Unity engine: Host does the part of Unity, the device and the physics engine.
// It keeps the scenes' builders and the assets, holds the input state, runs the frame loop,
// the coroutines and the physics step, and sends the contact messages that it is told of.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public const float frameTime = 0.02f;

        // Input state for the frame.
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static readonly HashSet<int> mouseButtons = new HashSet<int>();
        public static Vector3 mousePosition;
        public static readonly List<Touch> touches = new List<Touch>();
        public static Vector3 acceleration;
        public static readonly HashSet<int> pointersOverUI = new HashSet<int>();
        public static bool isEditor = true;
        internal static HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();
        internal static HashSet<int> lastMouseButtons = new HashSet<int>();

        // Whether Application.Quit() was called.
        public static bool quit;

        internal static int frame { get; private set; }

        private static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static int activeScene = -1;
        internal static int? pendingScene;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        private static readonly List<Object> doomed = new List<Object>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<(Collider2D a, Collider2D b)> contacts = new List<(Collider2D, Collider2D)>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public object wait;
            public int since;
        }

        // Registers a scene's builder by name, in build order.
        public static void AddScene(string name, Action build)
        {
            int index = scenes.FindIndex(s => s.name == name);
            if (index < 0) scenes.Add((name, build));
            else scenes[index] = (name, build);
        }

        // What Resources.Load returns for the path; a GameObject leaves the scene and becomes a prefab.
        public static void AddAsset(string path, Object asset)
        {
            if (asset is GameObject prefab) unregister(prefab);
            assets[path] = asset;
        }

        // Input back to nothing held, the editor on, gravity and the quit flag back to their start.
        public static void Reset()
        {
            keys.Clear();
            lastKeys.Clear();
            mouseButtons.Clear();
            lastMouseButtons.Clear();
            touches.Clear();
            pointersOverUI.Clear();
            mousePosition = acceleration = Vector3.zero;
            isEditor = true;
            quit = false;
            Physics2D.gravity = new Vector2(0, -9.81f);
        }

        // Loads at once: every object of the current scene goes, then the builder runs.
        public static void LoadScene(string name) => load(sceneIndex(name));

        internal static int sceneIndex(string name) => scenes.FindIndex(s => s.name == name);

        internal static string sceneName(int index) => index < 0 ? null : scenes[index].name;

        private static void load(int index)
        {
            foreach (GameObject o in objects) o.destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            objects.Clear();
            components.Clear();
            doomed.Clear();
            routines.Clear();
            contacts.Clear();
            pendingScene = null;
            activeScene = index;
            scenes[index].build();
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) runFrame();
        }

        private static void runFrame()
        {
            frame++;
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] is MonoBehaviour b && !b.started && live(b))
                {
                    b.started = true;
                    call(b, "Start");
                }
            }
            // FixedUpdate and the physics step run exactly once per frame, over the fixed 0.02 s
            // of frameTime. Unity may run them zero or several times in one rendered frame.
            each("FixedUpdate");
            physicsStep();
            // Only Update follows. No LateUpdate is sent, unlike Unity, which sends it after every
            // Update.
            each("Update");
            runRoutines(false);
            runRoutines(true);
            foreach (Object o in doomed.ToArray()) destroyNow(o);
            doomed.Clear();
            if (pendingScene is int next) load(next);
            lastKeys = new HashSet<KeyCode>(keys);
            lastMouseButtons = new HashSet<int>(mouseButtons);
        }

        private static bool live(Behaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        private static void each(string message)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour b && b.started && live(b)) call(b, message);
        }

        internal static void call(MonoBehaviour target, string message, params object[] args)
        {
            Type type = target.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                messages[(type, message)] = method;
            }
            if (method == null) return;
            // As in the engine, a message's exception is logged and the frame goes on.
            try { method.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.Log(e.InnerException); }
        }

        // Moves each dynamic body by its forces and gravity, then tells touching triggers they stay.
        private static void physicsStep()
        {
            foreach (Rigidbody2D body in components.OfType<Rigidbody2D>().ToArray())
                if (body.gameObject.activeInHierarchy) body.step(frameTime);
            // Only trigger pairs are told they stay; Unity also sends OnCollisionStay2D to solid
            // pairs.
            foreach (var (a, b) in contacts.ToArray())
            {
                if (!a.isTrigger && !b.isTrigger) continue;
                send(a, "OnTriggerStay2D", b);
                send(b, "OnTriggerStay2D", a);
            }
        }

        // Two colliders start touching: triggers get OnTriggerEnter2D, solids OnCollisionEnter2D with
        // that many contacts.
        public static void StartContact(Collider2D a, Collider2D b, int contactCount = 1)
        {
            // Contacts exist only through StartContact and EndContact. Nothing here finds
            // overlaps, which Unity's physics does by itself.
            contacts.Add((a, b));
            if (a.isTrigger || b.isTrigger)
            {
                send(a, "OnTriggerEnter2D", b);
                send(b, "OnTriggerEnter2D", a);
            }
            else
            {
                // The contact points are default values and both sides get the same Collision2D.
                // Unity fills in the points and gives each side its own collision.
                var collision = new Collision2D { contacts = new ContactPoint2D[contactCount] };
                send(a, "OnCollisionEnter2D", collision);
                send(b, "OnCollisionEnter2D", collision);
            }
        }

        public static void EndContact(Collider2D a, Collider2D b)
        {
            contacts.Remove((a, b));
            if (a.isTrigger || b.isTrigger)
            {
                send(a, "OnTriggerExit2D", b);
                send(b, "OnTriggerExit2D", a);
            }
            else
            {
                var collision = new Collision2D { contacts = new ContactPoint2D[0] };
                send(a, "OnCollisionExit2D", collision);
                send(b, "OnCollisionExit2D", collision);
            }
        }

        // To the collider's object and, where it differs, to its body's object.
        private static void send(Collider2D collider, string message, object other)
        {
            collider.gameObject.SendMessage(message, other);
            Rigidbody2D body = collider.GetComponentInParent<Rigidbody2D>();
            if (body != null && body.gameObject != collider.gameObject) body.gameObject.SendMessage(message, other);
        }

        internal static void startCoroutine(MonoBehaviour owner, IEnumerator body) =>
            advance(new Routine { owner = owner, body = body });

        internal static void stopCoroutine(IEnumerator body) => routines.RemoveAll(r => r.body == body);

        private static void advance(Routine r)
        {
            if (!r.body.MoveNext())
            {
                routines.Remove(r);
                return;
            }
            r.wait = r.body.Current;
            r.since = frame;
            if (!routines.Contains(r)) routines.Add(r);
        }

        // A wait for the next frame or for seconds counts frames of frameTime; end-of-frame waits
        // run last.
        private static void runRoutines(bool endOfFrame)
        {
            foreach (Routine r in routines.ToArray())
            {
                if (!routines.Contains(r)) continue;
                if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(r);
                    continue;
                }
                // Any other yielded object, such as a WaitForSeconds or a nested coroutine,
                // resumes on the next frame, where Unity would wait on it.
                bool due = r.wait is WaitForEndOfFrame ? endOfFrame
                    : !endOfFrame && (r.wait is WaitForSecondsRealtime w
                        ? frame - r.since >= (int)Math.Ceiling(w.seconds / frameTime - 1e-4)
                        : frame > r.since);
                if (due) advance(r);
            }
        }

        internal static void register(GameObject o)
        {
            o.inScene = true;
            objects.Add(o);
            components.AddRange(o.components);
            foreach (Transform child in o.transform.children) register(child.gameObject);
        }

        private static void unregister(GameObject o)
        {
            o.inScene = false;
            objects.Remove(o);
            components.RemoveAll(c => c.gameObject == o);
            foreach (Transform child in o.transform.children) unregister(child.gameObject);
        }

        internal static void destroyLater(Object o)
        {
            if (!doomed.Contains(o)) doomed.Add(o);
        }

        // A GameObject leaves its parent and the scene with its children.
        private static void destroyNow(Object o)
        {
            if (o is GameObject g)
            {
                if (!g.inScene) return;
                g.transform.parent?.children.Remove(g.transform);
                markDestroyed(g);
                unregister(g);
                contacts.RemoveAll(c => c.a.destroyed || c.b.destroyed);
            }
            else o.destroyed = true;
        }

        private static void markDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (Component c in g.components) c.destroyed = true;
            foreach (Transform child in g.transform.children) markDestroyed(child.gameObject);
        }
    }
}
