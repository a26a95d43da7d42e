// Stand-in for UnityEngine (Unity's engine API): what Object.Instantiate does. A GameObject hierarchy is
// copied with its components; serialized fields (public ones and [SerializeField] ones, of the types
// Unity serializes) are copied, and references to objects inside the copied hierarchy point to the
// copies while other references are kept. The copy is live: Awake and OnEnable run when it is active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Dictionary<Type, List<FieldInfo>> serializedFieldsCache = new Dictionary<Type, List<FieldInfo>>();

        internal static Component createComponent(Type type)
        {
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null)
            {
                return (Component)ctor.Invoke(null);
            }
            return (Component)RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static Object instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(original, null) || original.isDestroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var go = original as GameObject;
            var component = original as Component;
            if (go == null && component == null)
            {
                return original.cloneAsset();
            }
            if (component != null)
            {
                go = component.gameObject;
            }

            var map = new Dictionary<Object, Object>();
            var copy = copyHierarchy(go, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component)
                {
                    copySerializedFields(pair.Key, pair.Value, map, 0);
                }
            }
            copy.name = go.name + "(Clone)";

            // Placement: the original's local values under the new parent, or its world values.
            var source = go.transform;
            var target = copy.transform;
            var worldPosition = source.position;
            var worldRotation = source.rotation;
            var worldScale = source.lossyScale;
            target.setParentRaw(parent);
            if (parent == null || worldPositionStays)
            {
                target.position = worldPosition;
                target.rotation = worldRotation;
                target.localScale = parent != null ? Transform.divide(worldScale, parent.lossyScale) : worldScale;
            }

            LiveObjects.refreshHierarchy(copy);
            return component != null ? map[component] : copy;
        }

        private static GameObject copyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform);
            copy.activeSelfValue = source.activeSelfValue;
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components)
            {
                if (c is Transform || c.isDestroyed)
                {
                    continue;
                }
                var cc = createComponent(c.GetType());
                cc.attach(copy);
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.children)
            {
                if (child.isDestroyed || child.gameObject.isDestroyed)
                {
                    continue;
                }
                var childCopy = copyHierarchy(child.gameObject, map);
                childCopy.transform.setParentRaw(copy.transform);
            }
            return copy;
        }

        // Serialized fields

        /// <summary>Fields Unity serializes: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type.</summary>
        internal static List<FieldInfo> serializedFields(Type type)
        {
            List<FieldInfo> fields;
            if (serializedFieldsCache.TryGetValue(type, out fields))
            {
                return fields;
            }
            fields = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                    {
                        continue;
                    }
                    if (isSerializableType(f.FieldType))
                    {
                        fields.Add(f);
                    }
                }
            }
            serializedFieldsCache[type] = fields;
            return fields;
        }

        private static bool isSerializableType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && isSerializableElement(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return isSerializableElement(t.GetGenericArguments()[0]);
            }
            return isSerializableElement(t);
        }

        private static bool isSerializableElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsGenericType || t.IsArray || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            if (t.Namespace == "UnityEngine" && t.IsValueType)
            {
                return true;
            }
            var ns = t.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System."))
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static void copySerializedFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in serializedFields(source.GetType()))
            {
                f.SetValue(target, copyValue(f.GetValue(source), map, depth));
            }
        }

        private static object copyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null value stays null in this stub. In Unity's serialized copy, a null array or
            // List becomes an empty one, and a null field of a plain serializable class becomes a
            // new instance with default values. Only null Object references stay null there.
            if (value == null)
            {
                return null;
            }
            var unityObject = value as Object;
            if (unityObject != null)
            {
                Object mapped;
                return map.TryGetValue(unityObject, out mapped) ? mapped : value;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal)
            {
                return value;
            }
            if (value is UnityEventBase)
            {
                // Listeners added at run time are not serialized, so the copy starts with none.
                return Activator.CreateInstance(type, true);
            }
            var array = value as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    copy.SetValue(copyValue(array.GetValue(i), map, depth), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    list.Add(copyValue(item, map, depth));
                }
                return list;
            }
            if (type.Namespace == "UnityEngine" && type.IsValueType)
            {
                return value;
            }
            if (depth >= 10)
            {
                return null;
            }
            // The copy is built as the value's run-time type, so a derived instance held in a
            // base-typed field stays derived here. Unity serializes plain classes by the field's
            // declared type, so its copy holds an instance of the base type.
            object result = type.IsValueType ? Activator.CreateInstance(type) : createPlain(type);
            copySerializedFields(value, result, map, depth + 1);
            return result;
        }

        internal static object createPlain(Type type)
        {
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
