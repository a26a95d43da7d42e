/*
 * Base class for components that copy a value from a data source onto a UI component of type T. On
 * Start it finds the T component and the enclosing WindowInfo, subscribes to language changes,
 * then calls initialized and refresh. refresh resolves the source, which is the window's model,
 * view or presenter or an object from the nearest ISourceProvider, and applies the binding. With
 * listenField it also subscribes to the source's OnChanged, so a change to a field that
 * needToUpdate accepts reapplies the binding. OnDestroy removes both subscriptions.
 */
using System;
using UnityEngine;
using Engine;
using Zenject;

namespace Engine.Bindings
{
    public abstract class UIBinding<T> : MonoBehaviour where T : Component
    {
        public ValueSourceType valueSourceType;
        public UpdateType updateType;
        /// <summary>
        /// The key passed to ISourceProvider.getSource when valueSourceType is sourceProvider.
        /// </summary>
        public string sourceProviderObjectKey;

        protected T _component = null;

        protected WindowInfo _windowInfo;
        /// <summary>
        /// findSourceObject leaves this unchanged for the none type and when no provider is found.
        /// </summary>
        protected object _sourceObject = null;

        [Inject]
        protected ILog _log = null;

        [Inject]
        protected Localization.ILanguageSource _languageSource = null;

        private bool _isSubscribed = false;

        protected abstract bool needToUpdate(string field);
        protected abstract void applyBinding();

        //MonoBehaviour interface

        public void Start()
        {
            _component = gameObject.GetComponent<T>();
            _windowInfo = gameObject.GetComponentInParent<WindowInfo>();
            
            // The language source is injected and may be absent, so both this subscription and its
            // removal in OnDestroy check for null.
            if(_languageSource != null)
            {
                _languageSource.OnChanged += OnLanguageChanged;
            }

            // Missing components are only logged; execution continues into initialized and
            // refresh.
            if (_component == null)
            {
                _log.logErrorFormat("no {0} component on object: {1}", typeof(T).FullName, Utils.createFullNameOfObject(this));
            }

            if (_windowInfo == null)
            {
                _log.logErrorFormat("no WindowInfo component on object: {0}", Utils.createFullNameOfObject(this));
            }

            // initialized runs before the first refresh, so subclasses can attach listeners before
            // the first value is applied.
            initialized();
            refresh();
        }

        public void refresh()
        {
            // The handler on the previous source object is removed before the source is looked up
            // again, so neither a changed source keeps it nor a repeated refresh adds it twice.
            if (_isSubscribed)
            {
                _isSubscribed = false;
                ((IObservable)_sourceObject).OnChanged -= OnChanged;
            }

            findSourceObject();
            // The binding is applied once whatever the updateType; only listenField keeps it live,
            // and only when the source implements IObservable.
            applyBinding();

            var observable = _sourceObject as IObservable;
            if (updateType == UpdateType.listenField && observable != null)
            {
                observable.OnChanged += OnChanged;
                _isSubscribed = true;
            }
        }

        public void OnDestroy()
        {
            if (_languageSource != null)
            {
                _languageSource.OnChanged -= OnLanguageChanged;
            }

            if (_isSubscribed)
            {
                var observable = (IObservable)_sourceObject;
                observable.OnChanged -= OnChanged;
            }
        }

        /// <summary>
        /// model, view and presenter are read from the enclosing window, so they require a
        /// WindowInfo; an unknown enum value throws.
        /// </summary>
        private void findSourceObject()
        {
            switch (valueSourceType)
            {
                case ValueSourceType.model:
                case ValueSourceType.view:
                case ValueSourceType.presenter:
                    _sourceObject = BindingHelper.getSourceObject(_windowInfo.window, valueSourceType);
                    break;

                case ValueSourceType.sourceProvider:
                    var provider = BindingHelper.findSourceProvider(this.gameObject);
                    if (provider != null)
                    {
                        _sourceObject = provider.getSource(sourceProviderObjectKey);
                    }
                    else
                    {
                        _log.logErrorFormat("source provider not found on object: {0}", Utils.createFullNameOfObject(this));
                    }
                    break;

                case ValueSourceType.none:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        //events

        private void OnChanged(string field, object old, object val)
        {
            // Subclasses decide through needToUpdate whether the reported field matters to them.
            if (needToUpdate(field))
            {
                applyBinding();
            }
        }

        private void OnLanguageChanged(string field, object o, object n)
        {
            // Only changes to the activeLanguage field call languageChanged; other fields of the
            // language source are ignored.
            if( field == "activeLanguage")
            {
                languageChanged();
            }
        }


        //virtual

        protected virtual void initialized()
        {
        }

        /// <summary>
        /// Does nothing by default; TextBinding overrides it.
        /// </summary>
        protected virtual void languageChanged()
        {
        }
        
    }
}
