// Stand-in for Unity's engine (not Unity): the loop over the scene's objects, driven by the host.
// It loads the scenes that the host registers, sends Unity's messages (found by name on the most
// derived declaration, public or private), and runs Invoke and coroutines on scaled time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Times due within this margin count as reached, so float frame times add up to whole
        /// seconds.
        /// </summary>
        private const double Margin = 1e-4;

        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly List<Component> components = new List<Component>();
        private static readonly List<Invocation> invocations = new List<Invocation>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static string pendingScene;
        private static int frame;
        private static double now;

        /// <summary>
        /// False while a scene is being built: its objects get their messages once it is complete.
        /// </summary>
        internal static bool IsRunning { get; private set; }

        /// <summary>
        /// The unscaled length of the current frame.
        /// </summary>
        internal static float FrameTime { get; private set; }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>
        /// Destroys the objects of the scene that is loaded and builds the scene registered under
        /// that name; all its Awakes run before its Starts.
        /// </summary>
        public static void LoadScene(string name)
        {
            foreach (var transform in components.OfType<Transform>().Where(t => t.parent == null).ToArray())
            {
                Object.Destroy(transform.gameObject);
            }

            components.Clear();
            invocations.Clear();
            routines.Clear();
            IsRunning = false;
            scenes[name]();
            IsRunning = true;
            foreach (var component in components.ToArray())
            {
                if (component.gameObject.activeInHierarchy && component.gameObject.InScene)
                {
                    Wake(component);
                }
            }
        }

        /// <summary>
        /// Makes an asset of an object: it stays out of the scene and gets no messages, only its
        /// copies do.
        /// </summary>
        public static GameObject Prefab(GameObject gameObject)
        {
            gameObject.isPrefab = true;
            return gameObject;
        }

        /// <summary>
        /// One frame: time, Start of new behaviours, FixedUpdate (not while timeScale is 0),
        /// Update, due Invokes and coroutines, then a level load that was asked for.
        /// </summary>
        public static void Step(float deltaTime)
        {
            frame++;
            FrameTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            now += Time.deltaTime;
            Time.time = (float)now;

            foreach (var component in Live().Where(c => !c.started && c.live))
            {
                component.started = true;
                Send(component, "Start");
            }

            if (Time.timeScale > 0)
            {
                Broadcast("FixedUpdate");
            }

            Broadcast("Update");
            RunInvokes();
            RunRoutines();
            Input.EndFrame();

            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        internal static void LoadAtEndOfFrame(string name)
        {
            pendingScene = name;
        }

        /// <summary>
        /// Components of the loaded scene, in the order they were created.
        /// </summary>
        internal static IEnumerable<T> SceneComponents<T>() where T : Component
        {
            return components.OfType<T>().Where(c => c.gameObject.InScene);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return SceneComponents<Transform>().Select(t => t.gameObject);
        }

        internal static void Register(Component component)
        {
            components.Add(component);
        }

        #region Messages

        internal static void Activation(GameObject gameObject, bool wasActive)
        {
            if (IsRunning && gameObject.InScene && gameObject.activeInHierarchy != wasActive)
            {
                Propagate(gameObject, !wasActive);
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (IsRunning && behaviour.awoken && behaviour.gameObject.activeInHierarchy && behaviour.gameObject.InScene)
            {
                if (behaviour.enabled)
                {
                    Wake(behaviour);
                }
                else
                {
                    Disable(behaviour);
                }
            }
        }

        /// <summary>
        /// Awake once, then OnEnable if the component is enabled.
        /// </summary>
        internal static void Wake(Component component)
        {
            if (!component.awoken)
            {
                component.awoken = true;
                Send(component, "Awake");
            }

            var behaviour = component as Behaviour;
            if (!component.live && (behaviour == null || behaviour.enabled) && component.gameObject.activeInHierarchy)
            {
                component.live = true;
                Send(component, "OnEnable");
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = type.FullName + "." + name + "/" + parameterCount;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (var declaring = type; method == null && declaring != typeof(Component); declaring = declaring.BaseType)
                {
                    method = declaring.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
                }

                methods[key] = method;
            }

            return method;
        }

        /// <summary>
        /// An exception in a script is logged, and the loop goes on, as in Unity.
        /// </summary>
        internal static void Call(Component target, MethodInfo method, object[] arguments)
        {
            try
            {
                method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }

        private static void Send(Component component, string message)
        {
            var method = FindMethod(component.GetType(), message, 0);
            if (method != null)
            {
                Call(component, method, null);
            }
        }

        private static void Broadcast(string message)
        {
            foreach (var component in Live().Where(c => c.started))
            {
                if (component.live)
                {
                    Send(component, message);
                }
            }
        }

        private static List<Component> Live()
        {
            return components.Where(c => c.live).ToList();
        }

        private static void Propagate(GameObject gameObject, bool active)
        {
            foreach (var component in gameObject.components.ToArray())
            {
                if (active)
                {
                    Wake(component);
                }
                else
                {
                    Disable(component);
                }
            }

            foreach (var child in gameObject.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Propagate(child.gameObject, active);
                }
            }
        }

        private static void Disable(Component component)
        {
            if (component.live)
            {
                component.live = false;
                Send(component, "OnDisable");
            }
        }

        #endregion

        #region Invoke and coroutines

        private class Invocation
        {
            public MonoBehaviour Target;
            public string Method;
            public double Due;
            public float Rate;
        }

        private class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public double Due;
            public int Frame;
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float rate)
        {
            invocations.Add(new Invocation { Target = target, Method = method, Due = now + time, Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invocations.RemoveAll(i => i.Target == target && i.Method == method);
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invocations.Any(i => i.Target == target && i.Method == method);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { Owner = owner, Body = body };
            routines.Add(routine);
            Resume(routine);
        }

        private static void RunInvokes()
        {
            foreach (var invocation in invocations.ToArray())
            {
                while (invocations.Contains(invocation) && invocation.Due <= now + Margin)
                {
                    if (invocation.Rate > 0)
                    {
                        invocation.Due += invocation.Rate;
                    }
                    else
                    {
                        invocations.Remove(invocation);
                    }

                    Call(invocation.Target, FindMethod(invocation.Target.GetType(), invocation.Method, 0), null);
                }
            }
        }

        /// <summary>
        /// A coroutine resumes after Update, once its wait is over and not in the frame it last
        /// ran in; deactivating its object stops it.
        /// </summary>
        private static void RunRoutines()
        {
            foreach (var routine in routines.ToArray())
            {
                if (!routine.Owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(routine);
                }
                else if (routine.Frame < frame && routine.Due <= now + Margin)
                {
                    Resume(routine);
                }
            }
        }

        private static void Resume(Routine routine)
        {
            routine.Frame = frame;
            bool goesOn;
            try
            {
                goesOn = routine.Body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e.GetType().Name + ": " + e.Message);
                goesOn = false;
            }

            if (!goesOn)
            {
                routines.Remove(routine);
                return;
            }

            var wait = routine.Body.Current as WaitForSeconds;
            routine.Due = now + (wait == null ? 0 : wait.Seconds);
        }

        #endregion
    }
}
