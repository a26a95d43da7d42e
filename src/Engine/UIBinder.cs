/*
 * Reads a JSON array of window records at construction, turns each record's window, model and
 * presenter type names into types, and keeps them keyed by window type. When Zenject injects the
 * binder, bindWindows registers each window type as transient. It also binds a presenter and a
 * model that are injected only into that window, plus one view factory shared by all windows. The
 * factory looks up the requesting window type to choose the prefab, so createBindings must have
 * filled the dictionary before any window is resolved.
 */
using System;
using System.Collections.Generic;
using Zenject;

namespace Engine
{
    /// <summary>
    ///     Class for binding window into Zenject.
    /// </summary>
    public class UIBinder
    {
        /// <summary>
        /// Keyed by resolved window type; Dictionary.Add makes a window type listed twice in the
        /// config throw.
        /// </summary>
        private Dictionary<Type, BindingDesc> _bindings;
        /// <summary>
        /// Holds the same types as the dictionary keys, but in config order.
        /// </summary>
        private List<Type> _allWindowTypes;
        private IResourceManager _resourceManager;
        private DiContainer _container;

        public UIBinder(string configName, IResourceManager resourceManager, DiContainer container)
        {
            _resourceManager = resourceManager;
            _container = container;
            // The config is loaded and checked right away, so a type name that cannot be found
            // makes this constructor throw rather than a later window opening.
            var bindings = Utils.loadObjectFromJson<BindConfigRecord[]>(configName, resourceManager);
            createBindings(bindings);
        }

        /// <summary>
        /// Zenject calls this after construction because of the Inject attribute, so the dictionary
        /// is already built by then.
        /// </summary>
        [Inject]
        public void bindWindows()
        {
            // Bind view
            _container.Bind<IWindowView>().FromMethod(createView).AsTransient();

            // Bind model and presenter
            foreach (var binding in _bindings)
            {
                var windowType = binding.Key;
                var modelType = binding.Value.model;
                var presenterType = binding.Value.presenter;

                _container.Bind(windowType).AsTransient();
                // WhenInjectedInto keeps each window's presenter and model bindings apart from
                // those of other windows, since all of them are bound under the same interfaces.
                _container.Bind<IWindowPresenter>().To(presenterType).AsTransient().WhenInjectedInto(windowType);
                if (string.IsNullOrEmpty(binding.Value.modelArgument))
                {
                    _container.Bind<IWindowModel>().To(modelType).AsTransient().WhenInjectedInto(windowType);
                }
                else
                {
                    // The configured string is passed to the model's constructor as an extra
                    // argument.
                    _container.Bind<IWindowModel>().To(modelType).AsTransient()
                        .WithArguments(binding.Value.modelArgument).WhenInjectedInto(windowType);
                }
            }
        }

        /// <summary>
        /// Returns the internal list itself, not a copy.
        /// </summary>
        public List<Type> getAllWindowTypes()
        {
            return _allWindowTypes;
        }

        /// <summary>
        /// context.ObjectType is the type receiving the view, that is the window being resolved; a
        /// type missing from the config yields null instead of an exception.
        /// </summary>
        private IWindowView createView(InjectContext context)
        {
            if (_bindings.TryGetValue(context.ObjectType, out var desc))
            {
                return _resourceManager.createInstanceAndGetComponent<IWindowView>(desc.viewPrefabPath);
            }
            return null;
        }

        /// <summary>
        /// Fills the dictionary and list in one pass. A type name that ReflectionHelper.findType
        /// cannot resolve throws an ArgumentException naming that type and its record index.
        /// </summary>
        private void createBindings(BindConfigRecord[] config)
        {
            var count = config.Length;
            _bindings = new Dictionary<Type, BindingDesc>(count);
            _allWindowTypes = new List<Type>(count);
            for (var i = 0; i < count; i++)
            {
                var desc = config[i];
                var binding = new BindingDesc
                {
                    model = ReflectionHelper.findType(desc.modelType),
                    presenter = ReflectionHelper.findType(desc.presenterType),
                    viewPrefabPath = desc.viewPrefabPath,
                    modelArgument = desc.modelArgument
                };
                var windowType = ReflectionHelper.findType(desc.windowType);
                if (binding.model == null)
                {
                    throw new ArgumentException($"class not found: name={desc.modelType}, bindingIndex={i}");
                }
                if (binding.presenter == null)
                {
                    throw new ArgumentException($"class not found: name={desc.presenterType}, bindingIndex={i}");
                }
                if (windowType == null)
                {
                    throw new ArgumentException($"class not found: name={desc.windowType}, bindingIndex={i}");
                }
                _bindings.Add(windowType, binding);
                _allWindowTypes.Add(windowType);
            }
        }

        #region helper classes

        /// <summary>
        /// One JSON config record; when modelArgument is null or empty, the model is bound without
        /// an extra constructor argument.
        /// </summary>
        private class BindConfigRecord
        {
            public string windowType;
            public string modelType;
            public string modelArgument;
            public string presenterType;
            public string viewPrefabPath;
        }

        /// <summary>
        /// Resolved form of a record, stored per window type.
        /// </summary>
        private class BindingDesc
        {
            public Type model;
            public Type presenter;
            public string viewPrefabPath;
            public string modelArgument;
        }

        #endregion
    }
}
