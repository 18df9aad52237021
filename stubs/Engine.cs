// A plain stand-in for the Unity engine: no engine can be had here. It holds the members that the
// game's scripts call, and the engine's own part: the world, the frame loop and the keys, which a
// host (the example, or a test) drives through Engine.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        internal static double time;
        internal static int frame;

        /// <summary>Every object in the world, in creation order.</summary>
        public static IReadOnlyList<GameObject> Objects => objects;

        internal static void Add(GameObject gameObject) => objects.Add(gameObject);

        /// <summary>Clears the world, so that a scene can be loaded afresh.</summary>
        public static void Clear()
        {
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            keysPressed.Clear();
            time = 0;
            Time.timeScale = 1;
        }

        /// <summary>Presses a key for the next frame.</summary>
        public static void PressKey(KeyCode key) => keysPressed.Add(key);

        /// <summary>
        /// Runs a frame of dt seconds: Start on each behaviour not yet started, Update on each, then
        /// the coroutines that are due.
        /// </summary>
        public static void RunFrame(float dt)
        {
            frame++;
            Time.deltaTime = dt * Time.timeScale;
            time += Time.deltaTime;
            keysDown = keysPressed;
            keysPressed = new HashSet<KeyCode>();
            for (int i = 0; i < behaviours.Count; i++)
            {
                // Unlike Unity, this calls Start on every behaviour, even one that is disabled or
                // on an inactive object. Update below skips only disabled behaviours, not inactive
                // objects, and coroutines keep running when their object is deactivated.
                if (!behaviours[i].started)
                {
                    behaviours[i].started = true;
                    Call(behaviours[i], "Start");
                }
            }
            foreach (var behaviour in behaviours.ToArray())
            {
                if (behaviour.enabled)
                {
                    Call(behaviour, "Update");
                }
            }
            foreach (var coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && frame >= coroutine.resumeFrame && time >= coroutine.resumeAt - 1e-5)
                {
                    coroutine.Step();
                }
            }
        }

        internal static object Call(MonoBehaviour behaviour, string method)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            return behaviour.GetType().GetMethod(method, flags, null, System.Type.EmptyTypes, null)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public class Object
    {
        public string name { get; set; }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            // Every object of this game is a UI object, so its transform is a RectTransform.
            transform = AddComponent<RectTransform>();
            Engine.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public static GameObject Find(string name)
        {
            foreach (var gameObject in Engine.Objects)
            {
                // Unity's Find skips inactive objects; this one matches them too.
                if (gameObject.name == name)
                {
                    return gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the flag changes; Unity would also call OnEnable or OnDisable on the object's
        /// scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { name = name, gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        /// <summary>This object's components of type T, then those of everything below it, in order.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found)
        {
            foreach (var component in components)
            {
                // Components on inactive objects are included, whereas Unity's
                // GetComponentsInChildren without arguments leaves them out.
                if (component is T t)
                {
                    found.Add(t);
                }
            }
            foreach (var child in transform.children)
            {
                child.gameObject.Collect(found);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the routine at once up to its first yield.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Start(routine, null);

        public Coroutine StartCoroutine(string methodName) => Start((IEnumerator)Engine.Call(this, methodName), methodName);

        public void StopCoroutine(string methodName) => Stop(methodName);

        public void StopAllCoroutines() => Stop(null);

        Coroutine Start(IEnumerator routine, string methodName)
        {
            var coroutine = new Coroutine { owner = this, methodName = methodName, routine = routine };
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        void Stop(string methodName)
        {
            foreach (var coroutine in Engine.coroutines.ToArray())
            {
                if (coroutine.owner == this && (methodName == null || coroutine.methodName == methodName))
                {
                    coroutine.done = true;
                    Engine.coroutines.Remove(coroutine);
                }
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal IEnumerator routine;
        internal bool done;
        internal int resumeFrame;
        internal double resumeAt;

        /// <summary>Runs to the next yield: WaitForSeconds resumes after its scaled seconds, anything else next frame.</summary>
        internal void Step()
        {
            done |= !routine.MoveNext();
            if (done)
            {
                Engine.coroutines.Remove(this);
                return;
            }
            resumeFrame = Engine.frame + 1;
            resumeAt = Engine.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                // Setting the parent keeps localPosition, whereas Unity's parent setter keeps the
                // world position.
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 localPosition { get; set; }

        public Vector3 position
        {
            // The parent's rotation and scale are ignored here; Unity applies them.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Quaternion rotation { get; set; }

        public void Rotate(Vector3 eulers) => rotation = Quaternion.Euler(rotation.eulerAngles + eulers);
    }

    public class RectTransform : Transform
    {
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode
    {
        L,
        P
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>max is excluded.</summary>
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);

        /// <summary>max is included.</summary>
        public static float Range(float min, float max) => min + (max - min) * random.Next(1000001) / 1000000f;
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
    }
}
