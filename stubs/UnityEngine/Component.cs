// Stand-in for UnityEngine (Unity's engine API): Component, Behaviour (enabled) and MonoBehaviour
// (coroutines, Invoke, and the lifecycle methods Awake/OnEnable/Start/Update/LateUpdate/OnDisable/
// OnDestroy that the stand-in's PlayerLoop calls by name, as Unity does).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject attachedObject;

        internal void attach(GameObject go)
        {
            attachedObject = go;
        }

        public GameObject gameObject
        {
            get { return attachedObject; }
        }

        public Transform transform
        {
            get { return attachedObject != null ? attachedObject.transform : null; }
        }

        public override string name
        {
            get { return attachedObject != null ? attachedObject.name : base.name; }
            set
            {
                if (attachedObject != null)
                {
                    attachedObject.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public string tag
        {
            get { return attachedObject.tag; }
            set { attachedObject.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return attachedObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return attachedObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return attachedObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return attachedObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return attachedObject.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return attachedObject.GetComponentInChildren<T>(includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return attachedObject.GetComponentInChildren(type);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return attachedObject.GetComponentInChildren(type, includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return attachedObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return attachedObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return attachedObject.GetComponentInParent<T>();
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return attachedObject.GetComponentInParent<T>(includeInactive);
        }

        public Component GetComponentInParent(Type type)
        {
            return attachedObject.GetComponentInParent(type);
        }

        public T[] GetComponentsInParent<T>()
        {
            return attachedObject.GetComponentsInParent<T>();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return attachedObject.GetComponentsInParent<T>(includeInactive);
        }

    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                var behaviour = this as MonoBehaviour;
                if (behaviour != null && attachedObject != null && attachedObject.isLive)
                {
                    LiveObjects.refreshBehaviour(behaviour);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && attachedObject != null && attachedObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state, kept by LiveObjects and the PlayerLoop.
        internal bool awoken;
        internal bool started;
        internal bool enableCalled;
        internal bool registered;
        internal bool destroying;

        // Coroutines

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (isDestroyed)
            {
                return null;
            }
            if (attachedObject != null && !attachedObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null)
            {
                Debug.LogError("StopCoroutine: the coroutine is null");
                return;
            }
            if (routine.owner == this)
            {
                Coroutines.stop(routine);
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return;
            }
            foreach (var c in Coroutines.running.ToArray())
            {
                if (c.owner == this && c.routine == routine)
                {
                    Coroutines.stop(c);
                }
            }
        }

        public void StopAllCoroutines()
        {
            Coroutines.stopAll(this);
        }

        // Invoke

        public void Invoke(string methodName, float time)
        {
            Invokes.add(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Invokes.add(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Invokes.cancel(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Invokes.cancel(this, methodName);
        }
    }
}
