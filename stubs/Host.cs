// Stands in for the Unity player around the game's scripts; this is the stand-in's own API for
// example/ and tests/. It keeps the objects in play and runs their life cycle, the frames (fixed
// steps, Start, Update, coroutines, end-of-frame destroys, scene loads), loads scenes from
// registered builders, resets everything between tests, writes the log and shows the screen as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Users;
using UnityEngine.Tilemaps;
using UnityEngine.UIElements;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Every frame lasts exactly this long here, whereas Unity's frame time varies with the
        /// machine's speed.
        /// </summary>
        public const float FrameTime = 1f / 60;
        internal const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private class Routine : Coroutine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double wake;
        }

        // Silent unless set.
        public static TextWriter Log = TextWriter.Null;

        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<GameObject> _destroying = new List<GameObject>();
        private static readonly List<Routine> _routines = new List<Routine>();
        private static List<GameObject> _building;
        private static string _nextScene;
        private static int _frames;
        private static int _steps;

        public static double Now => _frames / 60.0;

        public static void Scene(string name, Action build) => _scenes[name] = build;

        public static void Load(string name)
        {
            _nextScene = name;
            LoadNext();
        }

        /// <summary>
        /// One frame of 1/60 s: the fixed steps of 0.02 s that are due (FixedUpdate, then physics),
        /// pending Starts, Update, coroutines, end-of-frame destroys and a requested scene load.
        /// </summary>
        public static void Frame()
        {
            _frames++;
            while ((_steps + 1) * 6 <= _frames * 5)
            {
                _steps++;
                Send("FixedUpdate");
                Physics2D.Simulate(0.02f);
            }
            for (var waiting = Behaviours(false); waiting.Count > 0; waiting = Behaviours(false))
            {
                foreach (MonoBehaviour behaviour in waiting)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            Send("Update");
            foreach (Routine routine in _routines.ToList())
            {
                if (routine.owner.destroyed)
                {
                    _routines.Remove(routine);
                }
                else if (routine.wake <= Now + 1e-6)
                {
                    Resume(routine);
                }
            }
            foreach (GameObject gameObject in _destroying.ToList())
            {
                Kill(gameObject);
            }
            _destroying.Clear();
            if (_nextScene != null)
            {
                LoadNext();
            }
        }

        public static void Run(float seconds)
        {
            for (int frames = (int)Math.Round(seconds * 60); frames > 0; frames--)
            {
                Frame();
            }
        }

        public static List<T> Find<T>() =>
            _objects.SelectMany(o => o.components.OfType<T>()).ToList();

        /// <summary>
        /// Destroys every object without messages and clears time, coroutines, devices, users,
        /// device-change listeners and physics contacts.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject gameObject in _objects)
            {
                gameObject.destroyed = true;
                gameObject.components.ForEach(c => c.destroyed = true);
            }
            _objects.Clear();
            _destroying.Clear();
            _routines.Clear();
            _frames = 0;
            _steps = 0;
            _nextScene = null;
            InputSystem.InputSystem.Reset();
            InputUser.Reset();
            Physics2D.Reset();
        }

        /// <summary>
        /// Sets a serialized field by name, as the engine does when it loads a scene; an enum field
        /// takes its value's name.
        /// </summary>
        public static void Set(object target, string field, object value)
        {
            Type type = target.GetType();
            FieldInfo info = type.GetField(field, Fields);
            for (; info == null; info = type.GetField(field, Fields))
            {
                type = type.BaseType ?? throw new MissingFieldException(target.GetType().Name, field);
            }
            info.SetValue(target, info.FieldType.IsEnum ? Enum.Parse(info.FieldType, value.ToString()) : value);
        }

        public static void Click(string button)
        {
            foreach (UIDocument document in Find<UIDocument>())
            {
                document.rootVisualElement.Q<Button>(button)?.Click();
            }
        }

        /// <summary>
        /// The screen as text: each UIDocument's tree and, in a level, the ground tilemap with the
        /// sprites drawn on it.
        /// </summary>
        public static string Show()
        {
            var text = new StringBuilder($"time {Now:0.00} s\n");
            foreach (UIDocument document in Find<UIDocument>())
            {
                document.rootVisualElement.Write(text, document.gameObject.name, 0);
            }
            Find<TilemapCollider2D>().FirstOrDefault()?.GetComponent<Tilemap>().Draw(text, Find<SpriteRenderer>());
            return text.ToString();
        }

        internal static void Created(GameObject gameObject) => _building?.Add(gameObject);

        // The engine refuses a scene that is not in the build, with an error in the log.
        internal static void RequestScene(string name)
        {
            if (_scenes.ContainsKey(name))
            {
                _nextScene = name;
            }
            else
            {
                Log.WriteLine($"error: scene '{name}' is not in the build");
            }
        }

        internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject copy = Copy(original, null);
            copy.transform.parent = parent;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            if (_building == null)
            {
                EnterTree(copy);
            }
            return copy;
        }

        internal static void Destroy(GameObject gameObject)
        {
            if (!_destroying.Contains(gameObject))
            {
                _destroying.Add(gameObject);
            }
        }

        internal static void Awake(Component component)
        {
            if (component is MonoBehaviour behaviour && !behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
        }

        // Runs the routine at once to its first yield.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            Resume(routine);
            return routine;
        }

        internal static void StopCoroutine(Coroutine routine) => _routines.Remove((Routine)routine);

        internal static void Call(MonoBehaviour behaviour, string message, params object[] args)
        {
            if (!_messages.TryGetValue((behaviour.GetType(), message), out MethodInfo method))
            {
                for (Type type = behaviour.GetType(); method == null && type != null; type = type.BaseType)
                {
                    method = type.GetMethod(message, Fields | BindingFlags.DeclaredOnly);
                }
                _messages[(behaviour.GetType(), message)] = method;
            }
            // An exception thrown by a message leaves Frame unwrapped and cuts the rest of the
            // frame short, unlike Unity, which logs the exception and goes on calling the other
            // scripts.
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        private static List<MonoBehaviour> Behaviours(bool started) =>
            Find<MonoBehaviour>().Where(b => b.awoken && b.started == started).ToList();

        private static void Send(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours(true))
            {
                Call(behaviour, message);
            }
        }

        // A routine waits for the first frame at or after its time; the margin absorbs float steps.
        private static void Resume(Routine routine)
        {
            _routines.Remove(routine);
            if (routine.body.MoveNext())
            {
                // Any yielded value other than WaitForSeconds waits a single frame here, unlike
                // Unity, where yielding a Coroutine waits until that coroutine has finished.
                routine.wake = Now + ((routine.body.Current as WaitForSeconds)?.seconds ?? FrameTime / 2);
                _routines.Add(routine);
            }
        }

        private static GameObject Copy(GameObject original, Transform parent)
        {
            // The copy keeps the original's name as it is, unlike Unity's Instantiate, which
            // appends (Clone) to it.
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.rotation = original.transform.rotation;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                component.CopyTo(copy);
            }
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject, copy.transform);
            }
            return copy;
        }

        private static void Enter(GameObject gameObject)
        {
            gameObject.inPlay = true;
            _objects.Add(gameObject);
            gameObject.components.ToList().ForEach(Awake);
        }

        private static void EnterTree(GameObject gameObject)
        {
            Enter(gameObject);
            foreach (Transform child in gameObject.transform.children.ToList())
            {
                EnterTree(child.gameObject);
            }
        }

        private static void Kill(GameObject gameObject)
        {
            if (gameObject.destroyed)
            {
                return;
            }
            foreach (Transform child in gameObject.transform.children.ToList())
            {
                Kill(child.gameObject);
            }
            foreach (Component component in gameObject.components)
            {
                if (component is MonoBehaviour behaviour && behaviour.awoken)
                {
                    Call(behaviour, "OnDestroy");
                }
                component.destroyed = true;
            }
            gameObject.destroyed = true;
            gameObject.transform.parent?.children.Remove(gameObject.transform);
            _objects.Remove(gameObject);
        }

        // Every object not kept by DontDestroyOnLoad goes; the builder's objects then enter play
        // in creation order.
        private static void LoadNext()
        {
            string name = _nextScene;
            _nextScene = null;
            foreach (GameObject gameObject in _objects.Where(o => o.transform.parent == null && !o.kept).ToList())
            {
                Kill(gameObject);
            }
            _building = new List<GameObject>();
            _scenes[name]();
            List<GameObject> made = _building;
            _building = null;
            // Awake runs object by object in creation order, whereas Unity gives no fixed Awake
            // order across the objects of a loaded scene.
            made.ForEach(Enter);
            Log.WriteLine("scene: " + name);
        }
    }
}
