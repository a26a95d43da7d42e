// Stand-in for UnityEngine (Unity's engine API): builds a prefab template from a placeholder prefab file
// (JSON), in place of Unity's designed prefabs. Format:
//   {"name":"UIView", "active":true, "components":["Engine.UIView"],
//    "children":[{"name":"x","components":[...],"children":[...],"fields":{...}}],
//    "fields":{"layers":{"count":5,"components":["UnityEngine.UI.Image"]}, "mainWindowType":"Kitchen.MainMenuWindow"}}
// Component types are full type names over all loaded assemblies. After an object and its listed
// children are built, each component's serialized fields that are still null and hold a GameObject,
// a concrete Component type or an array/List of those are filled with new child objects named after
// the field (array items "<field>_<i>", fields.<name>.count of them, 0 by default), unless a direct
// child of that name already carries the type. fields.<name> as an object may give "components"
// (extra types on each created child), "children" and nested "fields". A string, number or bool sets
// that field on every component of the object that has it (enum by name or number; for an art field a
// blank asset of that name; for a GameObject/Component field a child path, else a Resources path).
// A JSON array for an array of a plain serializable class gives one instance per entry, its fields
// set in the same way (e.g. "animators":[{"name":"happy","animator":"happy"}]); for an array of
// GameObjects or components, one child path per entry (e.g. "flags":["en","ru"]); for an array of
// strings, numbers or art, one value per entry (art by name, blank). fields.<name> as an object for a
// field of a plain serializable class sets that instance's fields in the same way
// (e.g. "bindingDesc":{"bindingType":"valueAsString","valuePropertyName":["levelTimer"]}).
// Art fields (Sprite, Material, Texture, AudioClip, Font) stay null unless given, and so do the
// references of the stand-in's own components (Toggle.group ...) except ScrollRect's content. The
// template is not live: no lifecycle call runs until Instantiate makes a live copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using LitJson;

namespace UnityEngine
{
    internal static class PrefabFile
    {
        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        internal static GameObject build(string json, string defaultName, string file)
        {
            var root = JsonMapper.ToObject(json);
            LiveObjects.templateDepth++;
            try
            {
                return buildNode(root, null, defaultName, file);
            }
            finally
            {
                LiveObjects.templateDepth--;
            }
        }

        private static bool has(JsonData data, string key)
        {
            return data != null && data.IsObject && data.ContainsKey(key) && data[key] != null;
        }

        private static List<Type> componentTypes(JsonData node, string file)
        {
            var types = new List<Type>();
            if (!has(node, "components"))
            {
                return types;
            }
            foreach (JsonData entry in node["components"])
            {
                var type = resolveType((string)entry);
                if (type == null || !typeof(Component).IsAssignableFrom(type))
                {
                    Debug.LogError("Prefab " + file + ": unknown component type '" + (string)entry + "'.");
                    continue;
                }
                types.Add(type);
            }
            return types;
        }

        private static GameObject buildNode(JsonData node, Transform parent, string defaultName, string file)
        {
            var name = has(node, "name") ? (string)node["name"] : defaultName;
            var types = componentTypes(node, file);
            var rect = types.Contains(typeof(RectTransform)) || parent is RectTransform;
            var go = new GameObject(name, rect);
            go.transform.setParentRaw(parent);
            applyNode(go, node, types, file);
            return go;
        }

        /// <summary>Active flag, tag, components, children and fields of one node, on an object already made.</summary>
        private static void applyNode(GameObject go, JsonData node, List<Type> types, string file)
        {
            if (has(node, "active"))
            {
                go.activeSelfValue = (bool)node["active"];
            }
            if (has(node, "tag"))
            {
                go.tag = (string)node["tag"];
            }
            foreach (var type in types)
            {
                if (type == typeof(Transform) || go.components.Exists(x => x.GetType() == type))
                {
                    continue;
                }
                go.AddComponent(type);
            }
            if (has(node, "children"))
            {
                foreach (JsonData child in node["children"])
                {
                    buildNode(child, go.transform, "GameObject", file);
                }
            }
            fillFields(go, has(node, "fields") ? node["fields"] : null, file);
        }

        private static JsonData fieldSpec(JsonData fields, FieldInfo f)
        {
            if (fields == null || !fields.IsObject)
            {
                return null;
            }
            if (fields.ContainsKey(f.Name))
            {
                return fields[f.Name];
            }
            var shortName = childName(f);
            return fields.ContainsKey(shortName) ? fields[shortName] : null;
        }

        /// <summary>"m_Content" gives "content"; other names stay as they are.</summary>
        private static string childName(FieldInfo f)
        {
            var n = f.Name;
            if (n.StartsWith("m_") && n.Length > 2)
            {
                return char.ToLowerInvariant(n[2]) + n.Substring(3);
            }
            return n;
        }

        private static void fillFields(GameObject go, JsonData fields, string file)
        {
            // Values first, on every component that has the field.
            foreach (var c in go.components.ToArray())
            {
                if (c is Transform)
                {
                    continue;
                }
                foreach (var f in Cloner.serializedFields(c.GetType()))
                {
                    var spec = fieldSpec(fields, f);
                    if (spec != null && spec.IsArray)
                    {
                        setPlainArray(go, c, f, spec, file);
                    }
                    else if (spec != null && !spec.IsObject)
                    {
                        setValue(go, c, f, spec, file);
                    }
                }
            }
            // Then references still null: new children, as a designed prefab would hold.
            foreach (var c in go.components.ToArray())
            {
                if (c is Transform)
                {
                    continue;
                }
                foreach (var f in Cloner.serializedFields(c.GetType()))
                {
                    var spec = fieldSpec(fields, f);
                    if (spec != null && !spec.IsObject)
                    {
                        continue;
                    }
                    if (f.GetValue(c) != null)
                    {
                        continue;
                    }
                    if (spec == null && isOptionalStandInReference(f))
                    {
                        continue;
                    }
                    fillReference(go, c, f, spec, file);
                }
            }
        }

        /// <summary>
        /// References of the stand-in's own components (Toggle.group, Canvas.worldCamera ...) are often
        /// empty in a designed prefab, so they get a child only when fields names them; ScrollRect's
        /// content always has one.
        /// </summary>
        private static bool isOptionalStandInReference(FieldInfo f)
        {
            if (f.DeclaringType.Assembly != typeof(Object).Assembly)
            {
                return false;
            }
            return !(f.DeclaringType == typeof(UI.ScrollRect) && f.Name == "m_Content");
        }

        private static bool isFillable(Type t)
        {
            return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface;
        }

        private static void fillReference(GameObject go, Component c, FieldInfo f, JsonData spec, string file)
        {
            var type = f.FieldType;
            if (isFillable(type))
            {
                f.SetValue(c, referenceTo(childFor(go, childName(f), type, spec, file), type));
                return;
            }
            Type element = null;
            var isList = false;
            if (type.IsArray)
            {
                element = type.GetElementType();
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                element = type.GetGenericArguments()[0];
                isList = true;
            }
            if (element == null)
            {
                // As Unity's serializer: a null string is "", a serializable class gets an instance.
                if (type == typeof(string))
                {
                    f.SetValue(c, "");
                }
                else if (type.IsClass && !typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    var plain = Cloner.createPlain(type);
                    setPlainFields(go, plain, spec, file);
                    f.SetValue(c, plain);
                }
                return;
            }
            var count = isFillable(element) && has(spec, "count") ? (int)spec["count"] : 0;
            var array = Array.CreateInstance(element, count);
            for (var i = 0; i < count; i++)
            {
                array.SetValue(referenceTo(childFor(go, childName(f) + "_" + i, element, spec, file), element), i);
            }
            if (isList)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in array)
                {
                    list.Add(item);
                }
                f.SetValue(c, list);
            }
            else
            {
                f.SetValue(c, array);
            }
        }

        private static object referenceTo(GameObject child, Type type)
        {
            return type == typeof(GameObject) ? (object)child : child.GetComponent(type);
        }

        /// <summary>A direct child of that name carrying the type, else a new child built from spec.</summary>
        private static GameObject childFor(GameObject owner, string name, Type type, JsonData spec, string file)
        {
            foreach (var existing in owner.transform.children)
            {
                if (existing.name == name && (type == typeof(GameObject) || existing.gameObject.GetComponent(type) != null))
                {
                    return existing.gameObject;
                }
            }
            var types = new List<Type>();
            if (type != typeof(GameObject) && type != typeof(Transform))
            {
                types.Add(type);
            }
            types.AddRange(componentTypes(spec, file));
            var rect = type == typeof(RectTransform) || types.Contains(typeof(RectTransform)) || owner.transform is RectTransform;
            var child = new GameObject(name, rect);
            child.transform.setParentRaw(owner.transform);
            applyNode(child, spec, types, file);
            return child;
        }

        /// <summary>
        /// fields.<name> as a JSON array, for an array of a plain serializable class (AnimatorInfo ...):
        /// one instance per entry, each field set from the entry as a value is (a child path for a reference).
        /// </summary>
        private static void setPlainArray(GameObject go, object c, FieldInfo f, JsonData spec, string file)
        {
            var element = f.FieldType.GetElementType();
            if (element != null && isFillable(element))
            {
                // An array of references: one child path per entry ("flags":["en","ru"]).
                var refs = Array.CreateInstance(element, spec.Count);
                for (var i = 0; i < spec.Count; i++)
                {
                    refs.SetValue(findReference(go, (string)spec[i], element), i);
                }
                f.SetValue(c, refs);
                return;
            }
            if (element == null)
            {
                return;
            }
            var array = Array.CreateInstance(element, spec.Count);
            var plainClass = element.IsClass && element != typeof(string) && !typeof(Object).IsAssignableFrom(element);
            for (var i = 0; i < spec.Count; i++)
            {
                if (plainClass)
                {
                    var item = Cloner.createPlain(element);
                    setPlainFields(go, item, spec[i], file);
                    array.SetValue(item, i);
                }
                else
                {
                    // Strings, numbers, enums and art names: each entry as a value is set.
                    array.SetValue(valueOf(go, element, spec[i]), i);
                }
            }
            f.SetValue(c, array);
        }

        /// <summary>The fields of a plain serializable class instance, set from spec as a component's are.</summary>
        private static void setPlainFields(GameObject go, object item, JsonData spec, string file)
        {
            foreach (var field in Cloner.serializedFields(item.GetType()))
            {
                var value = fieldSpec(spec, field);
                if (value != null && value.IsArray)
                {
                    setPlainArray(go, item, field, value, file);
                }
                else if (value != null && !value.IsObject)
                {
                    setValue(go, item, field, value, file);
                }
            }
        }

        private static void setValue(GameObject go, object c, FieldInfo f, JsonData spec, string file)
        {
            try
            {
                var value = valueOf(go, f.FieldType, spec);
                if (value != null)
                {
                    f.SetValue(c, value);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Prefab " + file + ": cannot set " + c.GetType().Name + "." + f.Name + ": " + e.Message);
            }
        }

        /// <summary>A JSON value as a value of the type; null when the type takes no such value.</summary>
        private static object valueOf(GameObject go, Type type, JsonData spec)
        {
            if (type == typeof(string))
            {
                return spec.IsString ? (string)spec : spec.ToJson();
            }
            if (type == typeof(bool))
            {
                return spec.IsBoolean ? (bool)spec : Convert.ToBoolean(scalar(spec), CultureInfo.InvariantCulture);
            }
            if (type.IsEnum)
            {
                return spec.IsString ? Enum.Parse(type, (string)spec, true) : Enum.ToObject(type, Convert.ToInt64(scalar(spec), CultureInfo.InvariantCulture));
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return Convert.ChangeType(scalar(spec), type, CultureInfo.InvariantCulture);
            }
            if (spec.IsString && (isFillable(type) || typeof(Component).IsAssignableFrom(type)))
            {
                return findReference(go, (string)spec, type);
            }
            if (spec.IsString && typeof(Object).IsAssignableFrom(type))
            {
                return Resources.Load((string)spec, type) ?? Resources.createBlank(type, (string)spec, null);
            }
            return null;
        }

        /// <summary>A child path under the object, else a prefab under Resources.</summary>
        private static object findReference(GameObject go, string path, Type type)
        {
            var t = go.transform.Find(path);
            if (t != null)
            {
                return referenceTo(t.gameObject, type);
            }
            var loaded = Resources.Load(path, typeof(GameObject)) as GameObject;
            return loaded != null ? referenceTo(loaded, type) : null;
        }

        private static object scalar(JsonData spec)
        {
            if (spec.IsInt)
            {
                return (int)spec;
            }
            if (spec.IsLong)
            {
                return (long)spec;
            }
            if (spec.IsDouble)
            {
                return (double)spec;
            }
            if (spec.IsBoolean)
            {
                return (bool)spec;
            }
            return (string)spec;
        }

        internal static Type resolveType(string name)
        {
            Type type;
            if (typeCache.TryGetValue(name, out type))
            {
                return type;
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(name, false);
                if (type != null)
                {
                    break;
                }
            }
            if (type != null)
            {
                typeCache[name] = type;
            }
            return type;
        }
    }
}
