// Stand-in for Unity's engine (not Unity): objects, game objects and components. Components that
// the scripts declare are found by their type; messages go through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Copies a game object (or a component's game object) with all its children and components.
        /// References between the copied objects point at the copies; others stay as they were.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            var copies = new Dictionary<Object, Object>();
            var copy = CopyHierarchy(original as GameObject ?? ((Component)original).gameObject, null, copies);
            foreach (var component in copies.Values.OfType<Component>())
            {
                RemapFields(component, copies);
            }

            copy.name += "(Clone)";
            Engine.Activation(copy, false);
            return copies[original];
        }

        /// <summary>
        /// Deactivates the object (its behaviours get OnDisable) and takes it out of the scene.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Unity also accepts a component and destroys only that component, and it delays the
            // removal until after the current frame's update. Here only game objects are accepted,
            // a component fails this cast, and the object is deactivated and flagged at once.
            var gameObject = (GameObject)obj;
            if (gameObject.InScene)
            {
                gameObject.SetActive(false);
            }

            gameObject.destroyed = true;
        }

        private static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject { name = source.name, layer = source.layer, tag = source.tag, activeSelf = source.activeSelf };
            copies[source] = copy;
            foreach (var component in source.components)
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                clone.Reset();
                copies[component] = clone;
                copy.components.Add(clone);
                Engine.Register(clone);
            }

            copy.transform = (Transform)copies[source.transform];
            copy.transform.parentTransform = parent;
            if (parent != null)
            {
                parent.children.Add(copy.transform);
            }

            foreach (var child in source.transform.children)
            {
                CopyHierarchy(child.gameObject, copy.transform, copies);
            }

            return copy;
        }

        private static void RemapFields(Component component, Dictionary<Object, Object> copies)
        {
            for (var type = component.GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(component);
                    if (value is Object && copies.ContainsKey((Object)value))
                    {
                        field.SetValue(component, copies[(Object)value]);
                    }
                }
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        internal bool isPrefab;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tag = "Untagged";
            activeSelf = true;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            Engine.Register(transform);
        }

        internal GameObject()
        {
        }

        public int layer { get; set; }

        public string tag { get; set; }

        public Transform transform { get; internal set; }

        public bool activeSelf { get; internal set; }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        /// <summary>
        /// True for objects of the loaded scene, false for prefabs, their parts and destroyed objects.
        /// </summary>
        internal bool InScene
        {
            get { return !destroyed && (transform.parent == null ? !isPrefab : transform.parent.gameObject.InScene); }
        }

        public void SetActive(bool value)
        {
            if (activeSelf != value)
            {
                var wasActive = activeInHierarchy;
                activeSelf = value;
                Engine.Activation(this, wasActive);
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            component.gameObject = this;
            components.Add(component);
            Engine.Register(component);
            if (activeInHierarchy && InScene && Engine.IsRunning)
            {
                Engine.Wake(component);
            }

            return component;
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// The active object of the scene with that name, or null.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.SceneObjects().FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        /// <summary>
        /// Calls the method of that name on every behaviour of this object that has one.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            var received = false;
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                var method = Engine.FindMethod(behaviour.GetType(), methodName, 1);
                if (method != null)
                {
                    received = true;
                    Engine.Call(behaviour, method, new[] { value });
                }
            }

            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool live;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : class
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        /// <summary>
        /// Components of this object and its descendants, active objects only, parents first.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : class
        {
            var result = new List<T>();
            Collect(transform, result);
            return result.ToArray();
        }

        /// <summary>
        /// Clears the engine's bookkeeping in a copy made by Instantiate.
        /// </summary>
        internal virtual void Reset()
        {
            awoken = live = started = false;
        }

        private static void Collect<T>(Transform node, List<T> result) where T : class
        {
            if (node.gameObject.activeInHierarchy)
            {
                result.AddRange(node.gameObject.components.OfType<T>());
                foreach (var child in node.children)
                {
                    Collect(child, result);
                }
            }
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    Engine.EnabledChanged(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, 0);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.CancelInvoke(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.IsInvoking(this, methodName);
        }

        /// <summary>
        /// Unity returns a Coroutine handle that can be yielded on or stopped; this stub returns
        /// nothing.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.StartCoroutine(this, routine);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored, so adding a script adds nothing else, unlike Unity, where adding
        /// the script also adds the required component if it is missing.
        /// </summary>
        public RequireComponent(Type type)
        {
        }
    }

    public class WaitForSeconds
    {
        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }

        internal float Seconds { get; private set; }
    }
}
