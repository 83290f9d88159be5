// Stands in for the core of the Unity engine (UnityEngine): objects, game objects, components,
// transforms, behaviours with their messages and coroutines, and the small math, Random, Time and
// Debug types the game uses. The life cycle itself is run by Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null, as in the engine.
        private static Object Live(Object o) => o is null || o.destroyed ? null : o;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(Live(a), Live(b));
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static GameObject Instantiate(GameObject original) =>
            Host.Instantiate(original, original.transform.position, original.transform.rotation, null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null) =>
            Host.Instantiate(original, position, rotation, parent);

        // Both take game objects, which is all the game hands them. Destroy takes effect at the
        // end of the frame.
        public static void Destroy(Object obj) => Host.Destroy((GameObject)obj);
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Any string can be assigned here, while Unity throws when the tag is not defined in the
        /// project.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool inPlay;
        internal bool kept;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = Attach(new Transform());
            Host.Created(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = Attach(new T());
            if (inPlay)
            {
                Host.Awake(component);
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        internal T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.tag == tag;

        // The engine copies serialized data: each list or array field gets its own copy.
        internal Component CopyTo(GameObject target)
        {
            // MemberwiseClone copies every field, including private ones without SerializeField,
            // while Unity's Instantiate copies only serialized fields.
            Component copy = (Component)MemberwiseClone();
            for (Type type = GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(Host.Fields | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(this);
                    if (value is Array array)
                    {
                        field.SetValue(copy, array.Clone());
                    }
                    else if (value is IList && field.FieldType.IsGenericType)
                    {
                        field.SetValue(copy, Activator.CreateInstance(field.FieldType, value));
                    }
                }
            }
            return target.Attach(copy);
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        /// <summary>
        /// Not combined with the parent's rotation, unlike Unity's world rotation.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        public Vector3 position
        {
            // Adds the parent's position only and ignores its rotation and scale, which Unity
            // applies.
            get => _parent is null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent is null ? value : value - _parent.position;
        }

        // Keeps the world position, as the engine does.
        public Transform parent
        {
            get => _parent;
            set
            {
                Vector3 world = position;
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Host.StopCoroutine(routine);
    }

    public class Coroutine
    {
        internal Coroutine() { }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public record struct Vector2(float x, float y)
    {
        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 right => new Vector2(1, 0);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public record struct Vector3Int(int x, int y, int z);

    // Kept as Euler angles: the game only sets and compares rotations.
    public record struct Quaternion(Vector3 eulerAngles)
    {
        public static Quaternion identity => default;
        public static Quaternion Euler(float x, float y, float z) => new Quaternion(new Vector3(x, y, z));
    }

    public record struct Color(float r, float g, float b, float a = 1)
    {
        /// <summary>
        /// Formats with the current culture and no fixed decimals, unlike Unity's RGBA(0.200,
        /// 0.800, 0.200, 1.000).
        /// </summary>
        public override string ToString() => $"rgba({r}, {g}, {b}, {a})";
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        // The top is excluded, as for the engine's int overload.
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : _random.Next(minInclusive, maxExclusive);
    }

    public static class Time
    {
        public static float deltaTime => Host.FrameTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Log.WriteLine(message);
    }
}
