/*
 * Builds the language list at Start. If no binding exists, it binds LangItemView in the DI
 * container to new instances of the langItemView prefab. It then resolves one item per language
 * node, parents each under scrollContent and wires its click to the model's changeLang. OnDestroy
 * removes the binding, so each opening of the window registers it again. init must run before
 * Start, because the list is read through the presenter.
 */
using System;
using Engine;
using Kitchen;
using UnityEngine;
using UnityEngine.UI;
using utils;
using Zenject;

namespace Kitchen
{
    public class LangsWindowView : MonoBehaviour, IWindowView
    {
        [Inject] private ILog _log;

        [Inject] private DiContainer _container;

        private LangsWindowPresenter _presenter;

        public Button leftBtn;

        public Button rightBtn;

        public Text title;

        public GameObject scrollContent;

        public GameObject langItemView;

        public GameObject getGameObject()
        {
            return gameObject;
        }

        public void init(IWindowPresenter presenter)
        {
            _presenter = (LangsWindowPresenter) presenter;
        }

        private void Start()
        {
            // The check for an existing binding keeps a second Bind from being added while one is
            // still present.
            if (!_container.HasBinding<LangItemView>())
            {
                _container
                    .Bind<LangItemView>()
                    .FromComponentInNewPrefab(langItemView)
                    .AsTransient();
            }

            initLangsView();
        }

        private void initLangsView()
        {
            var langs = _presenter.model.langs();
            GameObject langGO;
            foreach (var lang in langs)
            {
                // AsTransient makes every Resolve create a fresh prefab instance, one per
                // language.
                var view = _container.Resolve<LangItemView>();
                langGO = view.gameObject;
                view.OnLangClicked +=
                    (langId) =>
                    {
                        _presenter.model.changeLang(langId);
                    };
                langGO.transform.SetParent(scrollContent.transform);
                // Scale is reset after reparenting so the item keeps unit scale under the scroll
                // content.
                langGO.transform.localScale = Vector3.one;

                // The item gets the node's type and id attributes, its sibling index as its
                // position, and the localized title derived from the type attribute.
                view.updateView(XmlDataAdapter.attrAsString(lang, "type"), XmlDataAdapter.attrAsString(lang, "id"), langGO.transform.GetSiblingIndex(), _presenter.model.getTitle(XmlDataAdapter.attrAsString(lang, "type")));
            }

            // Six or fewer languages hide both scroll buttons; 6 hides them, 7 keeps them.
            if (langs.Count <= 6)
            {
                leftBtn.gameObject.SetActive(false);
                rightBtn.gameObject.SetActive(false);
            }
        }

        public void backPressed()
        {
            _presenter.closePressed();
        }

        public void leftPressed()
        {
        }

        public void rightPressed()
        {
        }

        private void OnDestroy()
        {
            _container.Unbind<LangItemView>();
        }
    }
}
