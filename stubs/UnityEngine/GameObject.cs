// Stand-in for UnityEngine (Unity's engine API): GameObject, the node of the scene hierarchy that holds a
// Transform and components; SetActive with OnEnable/OnDisable, AddComponent with Awake, the
// GetComponent family (class or interface types) and GameObject.Find over the live scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>Components in order; the Transform (or RectTransform) is always the first.</summary>
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        /// <summary>In the live scene (not a Resources template): gets lifecycle calls and is found by Find.</summary>
        internal bool isLive;
        internal bool dontDestroyOnLoad;
        internal bool destroyPending;
        internal bool beingDestroyed;
        private string _tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            Transform t = rectTransform ? new RectTransform() : new Transform();
            t.attach(this);
            components.Add(t);
            isLive = LiveObjects.templateDepth == 0;
            if (isLive)
            {
                LiveObjects.gameObjects.Add(this);
            }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return _tag; }
            // Any string is stored here; Unity throws when the tag is not defined in the Tag
            // Manager.
            set { _tag = value; }
        }

        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31 and reports an error for others.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                var t = transform;
                while (t != null)
                {
                    if (!t.gameObject.activeSelfValue)
                    {
                        return false;
                    }
                    t = t.parent;
                }
                return true;
            }
        }

        public bool CompareTag(string tag)
        {
            return _tag == tag;
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            activeSelfValue = value;
            LiveObjects.refreshHierarchy(this);
        }

        // AddComponent

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + componentType + "' is not a component type that can be added.");
                return null;
            }
            if (componentType == typeof(Transform))
            {
                return transform;
            }
            if (componentType == typeof(RectTransform))
            {
                return transform.toRectTransform();
            }

            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }

            // There is no [DisallowMultipleComponent] check, so a second instance of such a type
            // is added here, where Unity refuses it.
            var component = Cloner.createComponent(componentType);
            component.attach(this);
            components.Add(component);
            var behaviour = component as MonoBehaviour;
            if (behaviour != null && isLive)
            {
                LiveObjects.refreshBehaviour(behaviour);
            }
            return component;
        }

        // GetComponent family

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
            {
                if (type.IsInstanceOfType(c) && !c.isDestroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            collect(this, typeof(T), list);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T), false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return null;
            }
            var own = GetComponent(type);
            if (own != null)
            {
                return own;
            }
            foreach (var child in transform.children)
            {
                var found = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            collectInChildren(this, typeof(T), includeInactive, list);
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T), false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }

        public Component GetComponentInParent(Type type)
        {
            return GetComponentInParent(type, false);
        }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            var t = transform;
            while (t != null)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    var found = t.gameObject.GetComponent(type);
                    if (found != null)
                    {
                        return found;
                    }
                }
                t = t.parent;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>()
        {
            return GetComponentsInParent<T>(false);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            var t = transform;
            while (t != null)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    collect(t.gameObject, typeof(T), list);
                }
                t = t.parent;
            }
            return list.ToArray();
        }

        private static void collect<T>(GameObject go, Type type, List<T> list)
        {
            foreach (var c in go.components)
            {
                if (type.IsInstanceOfType(c) && !c.isDestroyed)
                {
                    list.Add((T)(object)c);
                }
            }
        }

        private static void collectInChildren<T>(GameObject go, Type type, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            collect(go, type, list);
            foreach (var child in go.transform.children)
            {
                collectInChildren(child.gameObject, type, includeInactive, list);
            }
        }

        // Finders over the live scene

        public static GameObject Find(string name)
        {
            return LiveObjects.findGameObject(name);
        }
    }
}
