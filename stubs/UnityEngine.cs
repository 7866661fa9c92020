// Stands in for Unity's UnityEngine: only the members that the game's scripts call, doing their
// plain work here. Translation only: rotation is kept as Euler angles and moves no child; nothing
// is drawn and no sound is made. Engine.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;

        /// <summary>
        /// The copy is made by running the prefab's build function on a fresh object, not by
        /// cloning the original's current state as Unity does.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            var copy = new GameObject(original.name);
            original.build(copy);
            return copy;
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject copy = Instantiate(original);
            copy.transform.parent = parent;
            return copy;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.doomed.Add(obj);

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live().OfType<T>().ToArray();

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        /// <summary>Set on a prefab: gives a fresh instance its components and children.</summary>
        internal Action<GameObject> build;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        /// <summary>A prefab stays out of the scene; Instantiate runs build.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            var prefab = new GameObject(name) { build = build };
            Engine.Objects.Remove(prefab);
            return prefab;
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes here. Unity also calls OnEnable or OnDisable on the object's
        /// scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        /// <summary>
        /// A message that no script handles is ignored silently here, whereas Unity's default
        /// SendMessage logs an error when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var script in components.OfType<MonoBehaviour>().ToList())
            {
                script.Call(methodName, value);
            }
        }
    }

    public class Component : Object
    {
        internal bool started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal virtual void EngineStart() { }
        internal virtual void EngineUpdate() { }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal override void EngineStart() => Call("Start");
        internal override void EngineUpdate() => Call("Update");

        internal void Call(string methodName, object value = null)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { value }, null);
        }

        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);

        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localEulerAngles;

        /// <summary>Setting it keeps the world position.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                parentTransform = value;
                position = world;
            }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform Find(string name) => Engine.Objects.FirstOrDefault(o => o.transform.parent == this && o.name == name)?.transform;

        /// <summary>
        /// relativeTo is ignored and the angles are simply added, while Unity rotates about world
        /// or local axes as asked.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) => localEulerAngles += new Vector3(xAngle, yAngle, zAngle);
    }

    public enum Space { World, Self }

    /// <summary>
    /// As a record struct, == compares exactly, while Unity's Vector3 == treats vectors within a
    /// tiny distance as equal.
    /// </summary>
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public record struct Color(float r, float g, float b, float a = 1)
    {
        public static Color red => new(1, 0, 0);
        public static Color green => new(0, 1, 0);
        public static Color yellow => new(1, 1, 0);
        public static Color magenta => new(1, 0, 1);
        public static Color white => new(1, 1, 1);

        /// <summary>Hue, saturation and value from 0 to 1.</summary>
        public static Color HSVToRGB(float H, float S, float V)
        {
            float Channel(float n)
            {
                float k = (n + H * 6) % 6;
                return V - V * S * Math.Clamp(Math.Min(k, 4 - k), 0, 1);
            }
            return new Color(Channel(5), Channel(3), Channel(1));
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Round(float f) => MathF.Round(f);
    }

    public static class Random
    {
        private static System.Random generator = new();

        public static void InitState(int seed) => generator = new System.Random(seed);

        /// <summary>The upper bound is left out.</summary>
        public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);

        /// <summary>
        /// NextDouble never returns 1, while Unity's Random.value can return 1.
        /// </summary>
        public static float value => (float)generator.NextDouble();
    }

    public static class Time
    {
        public static float timeScale = 1;
        /// <summary>
        /// Every frame lasts exactly 1/60 s times timeScale here, unlike Unity's measured frame
        /// time.
        /// </summary>
        public static float deltaTime => Engine.Step * timeScale;
    }

    public enum KeyCode { LeftArrow, RightArrow, Space, P, A, D, C }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static void Quit() => Engine.HasQuit = true;
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Engine.Assets.GetValueOrDefault(path) as T;
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new();

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Color GetColor(string name) => colors.GetValueOrDefault(name);
        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class Texture : Object { }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public MainModule main { get; } = new();

        public class MainModule
        {
            public float startSpeed = 1;
            public MinMaxCurve startLifetime = new(5, 5);
            public bool loop = true;
            public Color startColor = Color.white;
        }

        public record struct MinMaxCurve(float min, float max);
    }

    /// <summary>Moves its object by offset over length, and sends each event's function at its time.</summary>
    public class AnimationClip : Object
    {
        public float length;
        public Vector3 offset;
        public (float time, string function)[] events = { };
    }

    public class Animation : Behaviour
    {
        public readonly Dictionary<string, AnimationClip> clips = new();
        private AnimationClip playing;
        private float time;

        public void Play(string animation)
        {
            playing = clips[animation];
            time = 0;
        }

        public void Stop() => playing = null;

        internal override void EngineUpdate()
        {
            AnimationClip clip = playing;
            if (clip == null)
            {
                return;
            }
            float from = time;
            time = Math.Min(time + Time.deltaTime, clip.length);
            transform.localPosition += clip.offset * ((time - from) / clip.length);
            foreach (var e in clip.events.Where(e => e.time > from && e.time <= time))
            {
                gameObject.SendMessage(e.function);
            }
            if (time >= clip.length && playing == clip)
            {
                playing = null;
            }
        }
    }

    public class AudioClip : Object { }

    /// <summary>The speaker's stand-in: Play prints the clip's name.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;

        public void Play() => Console.WriteLine($"(sound: {clip.name})");
        public void Stop() { }
    }

    public class Camera : Behaviour { }

    /// <summary>Falls under gravity.</summary>
    public class Rigidbody : Component
    {
        private float fallSpeed;

        /// <summary>
        /// Nothing stops the fall here: colliders never push back, unlike Unity's physics, and the
        /// fall runs in Update rather than in fixed steps.
        /// </summary>
        internal override void EngineUpdate()
        {
            fallSpeed += 9.81f * Time.deltaTime;
            transform.position -= new Vector3(0, fallSpeed * Time.deltaTime, 0);
        }
    }

    public class BoxCollider : Component
    {
        public Vector3 size = new(1, 1, 1);
    }

    public class Collision
    {
        public Transform transform { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
}
