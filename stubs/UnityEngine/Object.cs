// Stand-in for UnityEngine (Unity's engine API): the base Object with its name, destruction that makes
// an object compare equal to null (as Unity's overloaded == does), Instantiate (a deep copy of a
// GameObject hierarchy), DontDestroyOnLoad and the object finders over the live scene.
using System;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        DontSaveInEditor = 4
    }

    public class Object
    {
        private static int _nextInstanceId = 1;

        private int _instanceId;
        private string _name = "";

        /// <summary>Set once the object is really destroyed (at the end of the frame for Destroy).</summary>
        internal bool isDestroyed;

        public Object()
        {
            _instanceId = _nextInstanceId++;
        }

        /// <summary>Editor flags; the stand-in keeps them only for the scripts that read them back.</summary>
        public HideFlags hideFlags { get; set; }

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int GetInstanceID()
        {
            return _instanceId;
        }

        public override string ToString()
        {
            return isDestroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            var otherObject = other as Object;
            if (other != null && otherObject == null)
            {
                return false;
            }
            return this == otherObject;
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        private static bool isNull(Object o)
        {
            return ReferenceEquals(o, null) || o.isDestroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            var xNull = isNull(x);
            var yNull = isNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !isNull(exists);
        }

        /// <summary>A copy made by Instantiate of an object that is not a GameObject or Component.</summary>
        internal Object cloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy._instanceId = _nextInstanceId++;
            copy.isDestroyed = false;
            return copy;
        }

        // Destruction

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (isNull(obj))
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
                return;
            }
            LiveObjects.scheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (isNull(obj))
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
                return;
            }
            LiveObjects.destroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (isNull(target))
            {
                return;
            }
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                go.transform.root.gameObject.dontDestroyOnLoad = true;
            }
        }

        // Instantiate

        public static Object Instantiate(Object original)
        {
            return Cloner.instantiate(original, null, false);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.instantiate(original, parent, false);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.instantiate(original, parent, instantiateInWorldSpace);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }

        // Finder over the live scene (active objects, enabled or not, as Unity's FindObjectOfType)

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return LiveObjects.findFirst(type);
        }
    }
}
