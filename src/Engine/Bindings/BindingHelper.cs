/*
 * Static helpers for UI bindings. They pick a window's model, view or presenter as a data source,
 * read and write named properties through ReflectionHelper, and find the nearest ISourceProvider
 * by walking up the transform hierarchy.
 */
using UnityEngine;

namespace Engine.Bindings
{
    public static class BindingHelper
    {
        public static object getSourceObject(Window window, ValueSourceType type)
        {
            switch (type)
            {
                case ValueSourceType.model:
                    return window.model;
                case ValueSourceType.view:
                    return window.view;
                case ValueSourceType.presenter:
                    return window.presenter;
            }
            // Any other source type, such as sourceProvider or none, yields null.
            return null;
        }

        public static object getData(object source, string property)
        {
            return ReflectionHelper.getPropertyFromObject(source, property);
        }

        public static void setData(object source, string property, object value)
        {
            ReflectionHelper.setPropertyForObject(source, property, value);
        }

        public static ISourceProvider findSourceProvider(GameObject obj)
        {
            // Checks the object itself first, then each parent up to the root; returns null when
            // none has a provider.
            while (obj != null)
            {
                var provider = obj.GetComponent<ISourceProvider>();
                if (provider != null)
                {
                    return provider;
                }

                obj = obj.transform.parent != null ? obj.transform.parent.gameObject : null;
            }

            return null;
        }
    }
}
