// Stand-in for UnityEngine (Unity's engine API): the stand-in's record of the live scene (the
// GameObjects and MonoBehaviours that get lifecycle calls), the activation rules (Awake on first
// activation, OnEnable/OnDisable when a behaviour becomes enabled in an active hierarchy) and
// destruction (Destroy at the end of the frame, DestroyImmediate at once, OnDestroy for children too).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class LiveObjects
    {
        /// <summary>Live GameObjects in creation order (children included).</summary>
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        /// <summary>Awoken MonoBehaviours in the order they woke (the update order).</summary>
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        /// <summary>Above zero while a Resources template is built: new GameObjects are not live.</summary>
        internal static int templateDepth;

        private struct PendingDestroy
        {
            public Object target;
            public float time;
        }

        private static readonly List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();

        // Activation

        /// <summary>Brings every behaviour under go in line with its active and enabled state.</summary>
        internal static void refreshHierarchy(GameObject go)
        {
            if (go.isDestroyed || !go.isLive)
            {
                return;
            }
            var active = go.activeInHierarchy;
            foreach (var c in go.components.ToArray())
            {
                var behaviour = c as MonoBehaviour;
                if (behaviour != null)
                {
                    refreshBehaviour(behaviour);
                    if (!active)
                    {
                        Coroutines.stopAll(behaviour);
                    }
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.parentTransform == go.transform)
                {
                    refreshHierarchy(child.gameObject);
                }
            }
        }

        /// <summary>Awake on the first activation, then OnEnable or OnDisable when the state changed.</summary>
        internal static void refreshBehaviour(MonoBehaviour behaviour)
        {
            var go = behaviour.attachedObject;
            if (behaviour.isDestroyed || behaviour.destroying || go == null || go.isDestroyed || go.beingDestroyed || !go.isLive)
            {
                return;
            }
            if (!behaviour.awoken)
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                behaviour.awoken = true;
                if (!behaviour.registered)
                {
                    behaviour.registered = true;
                    behaviours.Add(behaviour);
                }
                LifecycleMethods.call(behaviour, LifecycleMethods.get(behaviour.GetType()).awake);
                if (behaviour.isDestroyed)
                {
                    return;
                }
            }
            var shouldBeEnabled = behaviour.enabled && go.activeInHierarchy && !go.isDestroyed;
            if (shouldBeEnabled && !behaviour.enableCalled)
            {
                behaviour.enableCalled = true;
                LifecycleMethods.call(behaviour, LifecycleMethods.get(behaviour.GetType()).onEnable);
            }
            else if (!shouldBeEnabled && behaviour.enableCalled)
            {
                behaviour.enableCalled = false;
                LifecycleMethods.call(behaviour, LifecycleMethods.get(behaviour.GetType()).onDisable);
            }
        }

        // Destruction

        internal static void scheduleDestroy(Object obj, float delay)
        {
            var go = obj as GameObject;
            if (delay <= 0f && go != null)
            {
                if (go.destroyPending)
                {
                    return;
                }
                go.destroyPending = true;
            }
            pendingDestroys.Add(new PendingDestroy { target = obj, time = Time.time + Mathf.Max(0f, delay) });
        }

        /// <summary>Destroys what Destroy marked and whose delay has passed (the end of a frame).</summary>
        internal static void processPendingDestroys()
        {
            var now = Time.time;
            var due = new List<Object>();
            for (var i = 0; i < pendingDestroys.Count; i++)
            {
                if (pendingDestroys[i].time <= now)
                {
                    due.Add(pendingDestroys[i].target);
                    pendingDestroys.RemoveAt(i);
                    i--;
                }
            }
            foreach (var obj in due)
            {
                destroyNow(obj);
            }
        }

        internal static void destroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.isDestroyed)
            {
                return;
            }
            var go = obj as GameObject;
            if (go != null)
            {
                destroyGameObject(go);
                return;
            }
            var component = obj as Component;
            if (component != null)
            {
                destroyComponent(component);
                return;
            }
            obj.isDestroyed = true;
        }

        private static void destroyGameObject(GameObject root)
        {
            var all = new List<GameObject>();
            collectHierarchy(root, all);
            foreach (var go in all)
            {
                go.beingDestroyed = true;
            }

            // OnDisable for what was enabled, then OnDestroy for what had woken, parents first.
            foreach (var go in all)
            {
                foreach (var c in go.components.ToArray())
                {
                    var behaviour = c as MonoBehaviour;
                    if (behaviour != null && behaviour.enableCalled && !behaviour.isDestroyed)
                    {
                        behaviour.enableCalled = false;
                        LifecycleMethods.call(behaviour, LifecycleMethods.get(behaviour.GetType()).onDisable);
                    }
                }
            }
            foreach (var go in all)
            {
                foreach (var c in go.components.ToArray())
                {
                    var behaviour = c as MonoBehaviour;
                    if (behaviour != null && !behaviour.isDestroyed)
                    {
                        Coroutines.stopAll(behaviour);
                        Invokes.cancel(behaviour, null);
                        if (behaviour.awoken && !behaviour.destroying)
                        {
                            behaviour.destroying = true;
                            LifecycleMethods.call(behaviour, LifecycleMethods.get(behaviour.GetType()).onDestroy);
                        }
                    }
                }
            }
            // OnDestroy may have created children; collect again so that nothing stays half-alive.
            all.Clear();
            collectHierarchy(root, all);
            foreach (var go in all)
            {
                foreach (var c in go.components)
                {
                    c.isDestroyed = true;
                    var behaviour = c as MonoBehaviour;
                    if (behaviour != null)
                    {
                        Coroutines.stopAll(behaviour);
                        Invokes.cancel(behaviour, null);
                        behaviours.Remove(behaviour);
                    }
                }
                go.isDestroyed = true;
                gameObjects.Remove(go);
            }
            root.transform.setParentRaw(null);
        }

        /// <summary>
        /// Nothing here stops a Transform, or a component that another component's
        /// [RequireComponent] needs, from being removed; Unity refuses both and logs an error.
        /// </summary>
        private static void destroyComponent(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                if (behaviour.enableCalled)
                {
                    behaviour.enableCalled = false;
                    LifecycleMethods.call(behaviour, LifecycleMethods.get(behaviour.GetType()).onDisable);
                }
                Coroutines.stopAll(behaviour);
                Invokes.cancel(behaviour, null);
                if (behaviour.awoken && !behaviour.destroying)
                {
                    behaviour.destroying = true;
                    LifecycleMethods.call(behaviour, LifecycleMethods.get(behaviour.GetType()).onDestroy);
                }
                behaviours.Remove(behaviour);
            }
            component.isDestroyed = true;
            if (component.attachedObject != null)
            {
                component.attachedObject.components.Remove(component);
            }
        }

        private static void collectHierarchy(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var child in go.transform.children)
            {
                collectHierarchy(child.gameObject, list);
            }
        }

        // Finders

        /// <summary>The first live object of the type on an active GameObject (FindObjectOfType).</summary>
        internal static Object findFirst(Type type)
        {
            foreach (var go in gameObjects)
            {
                if (go.isDestroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    return go;
                }
                foreach (var c in go.components)
                {
                    if (type.IsInstanceOfType(c) && !c.isDestroyed)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        /// <summary>GameObject.Find: an active live object by name, or by a path "a/b" ("/a/b" from a root).</summary>
        internal static GameObject findGameObject(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            var fromRoot = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var go in gameObjects)
            {
                if (go.isDestroyed || go.name != parts[parts.Length - 1] || !go.activeInHierarchy)
                {
                    continue;
                }
                var t = go.transform;
                var matches = true;
                for (var i = parts.Length - 2; i >= 0; i--)
                {
                    t = t.parentTransform;
                    if (t == null || t.name != parts[i])
                    {
                        matches = false;
                        break;
                    }
                }
                if (matches && (!fromRoot || t.parentTransform == null))
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>Destroys every live object and forgets pending destroys (PlayerLoop.Reset).</summary>
        internal static void destroyAll()
        {
            pendingDestroys.Clear();
            foreach (var go in gameObjects.ToArray())
            {
                if (!go.isDestroyed && go.transform.parentTransform == null)
                {
                    destroyNow(go);
                }
            }
            foreach (var go in gameObjects.ToArray())
            {
                destroyNow(go);
            }
            gameObjects.Clear();
            behaviours.Clear();
        }

        /// <summary>Live root objects that a Single scene load unloads.</summary>
        internal static List<GameObject> sceneRoots()
        {
            var roots = new List<GameObject>();
            foreach (var go in gameObjects)
            {
                if (!go.isDestroyed && go.transform.parentTransform == null && !go.dontDestroyOnLoad)
                {
                    roots.Add(go);
                }
            }
            return roots;
        }
    }

    /// <summary>The lifecycle methods a MonoBehaviour type declares (any access, no parameters), cached.</summary>
    internal sealed class LifecycleMethods
    {
        private static readonly Dictionary<Type, LifecycleMethods> cache = new Dictionary<Type, LifecycleMethods>();

        internal MethodInfo awake;
        internal MethodInfo onEnable;
        internal MethodInfo start;
        internal MethodInfo update;
        internal MethodInfo lateUpdate;
        internal MethodInfo onDisable;
        internal MethodInfo onDestroy;

        internal static LifecycleMethods get(Type type)
        {
            LifecycleMethods methods;
            if (!cache.TryGetValue(type, out methods))
            {
                methods = new LifecycleMethods
                {
                    awake = find(type, "Awake", Type.EmptyTypes),
                    onEnable = find(type, "OnEnable", Type.EmptyTypes),
                    start = find(type, "Start", Type.EmptyTypes),
                    update = find(type, "Update", Type.EmptyTypes),
                    lateUpdate = find(type, "LateUpdate", Type.EmptyTypes),
                    onDisable = find(type, "OnDisable", Type.EmptyTypes),
                    onDestroy = find(type, "OnDestroy", Type.EmptyTypes)
                };
                cache[type] = methods;
            }
            return methods;
        }

        /// <summary>The most derived method of that name and parameters, public or not, below MonoBehaviour.</summary>
        internal static MethodInfo find(Type type, string name, Type[] parameters)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var method = t.GetMethod(name, flags, null, parameters, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        /// <summary>Calls a lifecycle method; an exception is logged, as Unity does, and the frame goes on.</summary>
        internal static object call(MonoBehaviour behaviour, MethodInfo method, params object[] args)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }
    }
}
