// Stand-in for the Unity engine, which is not on this machine: objects, transforms, clones, the
// frame loop and scene loading, written from what the game's scripts and the example host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Clones the object with its components and children at the scene's root; given a component,
        /// returns the clone's one.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject clone = source.Clone(null);
            clone.name = source.name + "(Clone)";
            clone.transform.position = position;
            return clone as T ?? (T)(Object)clone.components[source.components.IndexOf(original as Component)];
        }

        public static void Destroy(Object obj)
        {
            GameObject target = (GameObject)obj;
            target.transform.parent?.children.Remove(target.transform);
            target.Remove();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        private bool destroyed;
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// As in Unity, asking for a RectTransform among the components gives the object one in place
        /// of its plain Transform.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (Type type in components.Where(type => type != typeof(RectTransform)))
            {
                Attach((Component)Activator.CreateInstance(type));
            }
            scene.Add(this);
        }

        public static GameObject Find(string name) => scene.FirstOrDefault(obj => obj.name == name && obj.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;
        public T AddComponent<T>() where T : Component, new() => Attach(new T());
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        private T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject clone = (GameObject)MemberwiseClone();
            clone.components = components.Select(component => (Component)component.Copy()).ToList();
            clone.components.ForEach(component => component.gameObject = clone);
            clone.transform.children = new List<Transform>();
            clone.transform.SetParentOnly(parent);
            scene.Add(clone);
            transform.children.ForEach(child => child.gameObject.Clone(clone.transform));
            return clone;
        }

        internal void Remove()
        {
            destroyed = true;
            scene.Remove(this);
            transform.children.ForEach(child => child.gameObject.Remove());
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (Transform current = transform; current != null; current = current.parent)
            {
                T found = current.GetComponent<T>();
                if (found != null) { return found; }
            }
            return default;
        }

        internal object Copy() => MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the routine up to its first yield now; the frame loop steps it once at each frame's end.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) { Engine.coroutines.Add((this, routine)); }
        }
    }

    public class WaitForEndOfFrame { }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector3 localPosition { get; set; }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        /// <summary>
        /// Setting the parent keeps the world position and makes the object its new parent's last child.
        /// </summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                SetParentOnly(value);
                position = world;
            }
        }

        internal void SetParentOnly(Transform value)
        {
            parentTransform = value;
            value?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    /// <summary>
    /// The frame loop and scene loading that Unity runs; the host (example/) calls them.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        internal static int? sceneToLoad;
        private static readonly HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

        /// <summary>
        /// Awake, then Start once before the first Update, Update on active objects, then each running
        /// coroutine stepped once; the one-frame input is cleared and a requested scene loaded.
        /// </summary>
        public static void Frame()
        {
            List<MonoBehaviour> behaviours = GameObject.scene.SelectMany(obj => obj.components.OfType<MonoBehaviour>()).ToList();
            Call(behaviours, "Awake", awoken);
            Call(behaviours, "Start", started);
            Call(behaviours, "Update", null);
            coroutines.RemoveAll(running => !running.owner.gameObject.activeInHierarchy || !running.routine.MoveNext());
            Input.buttonPressed = -1;
            Input.keyHeld = KeyCode.None;
            if (sceneToLoad is int index) { Load(index); }
        }

        private static void Call(List<MonoBehaviour> behaviours, string message, HashSet<MonoBehaviour> once)
        {
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.gameObject.activeInHierarchy) { continue; }
                if (once != null ? !once.Add(behaviour) : !started.Contains(behaviour)) { continue; }
                behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }

        /// <summary>
        /// Empties the scene and builds it again through the builder the host registered for the index.
        /// </summary>
        public static void Load(int sceneBuildIndex)
        {
            GameObject.scene.ToList().ForEach(obj => obj.Remove());
            coroutines.Clear();
            awoken.Clear();
            started.Clear();
            sceneToLoad = null;
            SceneManager.builders[sceneBuildIndex]();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// What Unity reads from the scene files: the host registers how each scene index is built.
        /// </summary>
        public static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();

        public static void LoadScene(int sceneBuildIndex) => Engine.sceneToLoad = sceneBuildIndex;
    }
}
