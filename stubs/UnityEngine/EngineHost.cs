// Part of the engine stand-in (engine host, not rebuilt): the player loop that the start and the
// tests drive. It runs the lifecycle of every MonoBehaviour as Unity orders it; Start and Update
// follow the project's script execution order, then the order the components were added.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The project's script execution order: a type with a higher number runs later; others are at 0.</summary>
        public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

        public static bool QuitRequested { get; internal set; }
        public static bool HasQuit { get; private set; }
        internal static event Action OnReset;
        internal static event Action AfterUpdate;

        internal static void Register(GameObject gameObject) => gameObjects.Add(gameObject);

        internal static IEnumerable<GameObject> GameObjects => gameObjects.FindAll(g => !g.destroyed);

        internal static void Added(Component component)
        {
            if (!(component is Behaviour behaviour)) return;
            int Order(Behaviour b) => ExecutionOrder.TryGetValue(b.GetType(), out int order) ? order : 0;
            behaviours.Insert(behaviours.FindLastIndex(b => Order(b) <= Order(behaviour)) + 1, behaviour);
            if (component.gameObject.activeInHierarchy) Enable(behaviour);
        }

        private static void Enable(Behaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.destroyed) Call(behaviour, "OnEnable");
        }

        internal static void ActiveChanged(GameObject gameObject, bool nowActive)
        {
            foreach (var component in gameObject.components.ToArray())
            {
                if (!(component is Behaviour behaviour) || behaviour.destroyed) continue;
                if (nowActive) Enable(behaviour);
                else if (behaviour.awoken && behaviour.enabled) Disabled(behaviour);
            }
            foreach (var child in gameObject.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
            }
        }

        private static void Disabled(Behaviour behaviour)
        {
            if (behaviour is MonoBehaviour mono) CoroutineRunner.StopAll(mono);
            Call(behaviour, "OnDisable");
        }

        /// <summary>Runs one frame of deltaTime seconds (before timeScale).</summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            foreach (var behaviour in behaviours.ToArray())
            {
                if (behaviour.started || !behaviour.awoken || !behaviour.isActiveAndEnabled) continue;
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            // Each frame calls only Start and Update. Unity also calls FixedUpdate and LateUpdate
            // on every active and enabled behaviour, but this loop never calls them, so code in
            // those methods does not run here.
            foreach (var behaviour in behaviours.ToArray())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled) Call(behaviour, "Update");
            }
            AfterUpdate?.Invoke();
            CoroutineRunner.Tick(false);
            Invoker.Tick();
            CoroutineRunner.Tick(true);
            Input.EndFrame();
            foreach (var obj in destroyQueue.ToArray()) DestroyNow(obj);
            destroyQueue.Clear();
            if (QuitRequested && !HasQuit)
            {
                foreach (var behaviour in behaviours.ToArray())
                {
                    if (!behaviour.destroyed) Call(behaviour, "OnApplicationQuit");
                }
                HasQuit = true;
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed || destroyQueue.Contains(obj)) return;
            destroyQueue.Add(obj);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject gameObject)
            {
                foreach (var child in gameObject.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var component in gameObject.components.ToArray())
                {
                    if (!(component is Transform)) DestroyNow(component);
                }
                gameObject.transform.SetParentQuiet(null);
                gameObject.transform.destroyed = true;
                gameObjects.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                if (component is Behaviour behaviour)
                {
                    if (behaviour.awoken && behaviour.isActiveAndEnabled) Disabled(behaviour);
                    if (behaviour is MonoBehaviour mono) CoroutineRunner.StopAll(mono);
                    if (behaviour.awoken) Call(behaviour, "OnDestroy");
                    behaviours.Remove(behaviour);
                }
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }

        /// <summary>Calls a lifecycle method by name; an exception is logged and the frame goes on, as in Unity.</summary>
        internal static void Call(object target, string method, params object[] args)
        {
            var type = target.GetType();
            if (!methods.TryGetValue((type, method), out var info))
            {
                for (var t = type; t != null && info == null; t = t.BaseType)
                {
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.GetTypeArray(args), null);
                }
                methods[(type, method)] = info;
            }
            if (info == null) return;
            try
            {
                info.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>Forgets every object of the last scene, so that a new scene starts from nothing.</summary>
        public static void Reset()
        {
            foreach (var gameObject in gameObjects)
            {
                gameObject.destroyed = true;
                foreach (var component in gameObject.components) component.destroyed = true;
            }
            gameObjects.Clear();
            behaviours.Clear();
            destroyQueue.Clear();
            CoroutineRunner.Clear();
            Invoker.Clear();
            QuitRequested = false;
            HasQuit = false;
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.targetFrameRate = -1;
            QualitySettings.vSyncCount = 1;
            OnReset?.Invoke();
        }
    }
}
