/*
 * Builds the project container with GameHost.installProject and resolves UIBinder before asking
 * for IUIManager. It then opens windows by their record type and checks what showWindow,
 * closeWindow and sendWindowResult do. The rate-us window is traced from opening through
 * closeForever to its view being destroyed on the next frame. Other tests check invalid types and
 * layers, closing an already closed model, how FREE_LAYER and TOP_LAYER choose a layer, and
 * UIBinder's error for a record whose window type does not exist.
 */
using System;
using Engine;
using Kitchen;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    ///     The window framework (UIBinder, UIManager, UIView) as ProjectInstaller binds it, and the
    ///     rate-us window opened through it.
    /// </summary>
    public class WindowFrameworkTests : TestBase
    {
        private readonly DiContainer _container;
        private readonly IUIManager _uiManager;

        /// <summary>
        /// UIBinder is resolved only for its effect, before the manager is used. xUnit builds a new
        /// container for each test.
        /// </summary>
        public WindowFrameworkTests()
        {
            _container = GameHost.installProject();
            _container.Resolve<UIBinder>();
            _uiManager = _container.Resolve<IUIManager>();
        }

        [Fact]
        public void RateUsOpensFromItsRecordRatesAndCloses()
        {
            object closedWith = null;
            // The callback runs when the window closes.
            var window = _uiManager.showWindow(typeof(TRateUSWindow), UIManager.FREE_LAYER, (sender, result) => closedWith = "closed");

            Assert.IsType<RateUSModel>(window.model);
            var view = Assert.IsType<RateUSView>(window.view);
            // The view's WindowInfo points back to the window that owns it.
            Assert.Same(window, view.GetComponent<WindowInfo>().window);
            Assert.Same(window, _uiManager.findWindow(typeof(TRateUSWindow)));

            // closeForever stores rateus=1 in PlayerPrefs, opens the store URL (STORE_PREFFIX plus
            // BUNDLE_ID), runs the close callback and leaves no window open.
            view.closeForever();

            Assert.Equal(1, PlayerPrefs.GetInt("rateus"));
            Assert.Contains(AppConstants.STORE_PREFFIX + AppConstants.BUNDLE_ID, Application.openedUrls);
            Assert.Equal("closed", closedWith);
            Assert.Equal(0, _uiManager.openCount);
            Assert.False(window.keepWaiting);
            // The view object compares equal to null only after the next frame has run.
            PlayerLoop.Frame();
            Assert.True(view == null);
        }

        [Fact]
        public void ShowWindowRefusesWhatIsNotAWindowAndALayerTooLarge()
        {
            // A type that has no window record is refused with ArgumentException. Layer 5 is out
            // of range. Neither call leaves a window open.
            Assert.Throws<ArgumentException>(() => _uiManager.showWindow(typeof(RateUSModel), 0));
            Assert.Throws<IndexOutOfRangeException>(() => _uiManager.showWindow(typeof(TRateUSWindow), 5));
            Assert.Equal(0, _uiManager.openCount);
        }

        [Fact]
        public void ClosingAModelWithNoWindowThrows()
        {
            var window = _uiManager.showWindow(typeof(TRateUSWindow));
            _uiManager.closeWindow(window);

            // Once its window is closed, the model no longer belongs to one, so both closing it
            // again and sending its result throw.
            Assert.Throws<ArgumentException>(() => _uiManager.closeWindow(window.model));
            Assert.Throws<ArgumentException>(() => _uiManager.sendWindowResult(window.model));
        }

        [Fact]
        public void FreeLayerPicksTheLayerAboveTheBusiest()
        {
            var layers = _container.Resolve<IUIView>().transform.GetComponent<UIView>();
            // With a window on layer 2, FREE_LAYER places the next one on the layer directly above
            // that one, one sibling index higher.
            var below = _uiManager.showWindow(typeof(TRateUSWindow), 2);
            var free = _uiManager.showWindow(typeof(TRateUSWindow), UIManager.FREE_LAYER);
            var top = _uiManager.showWindow(typeof(TRateUSWindow), UIManager.TOP_LAYER);
            var onTop = _uiManager.showWindow(typeof(TRateUSWindow), WindowLayer.UNDEFINED);

            var layer2 = below.view.getGameObject().transform.parent;
            var layer3 = free.view.getGameObject().transform.parent;
            Assert.Equal(layer2.GetSiblingIndex() + 1, layer3.GetSiblingIndex());
            // TOP_LAYER and WindowLayer.UNDEFINED put their windows under the same parent.
            Assert.Same(top.view.getGameObject().transform.parent, onTop.view.getGameObject().transform.parent);
            Assert.True(layer3.GetComponent<UnityEngine.UI.Image>().enabled);
        }

        [Fact]
        public void UIBinderNamesTheBadRecord()
        {
            // Two records, where the second names a window type that does not exist.
            var resources = new TextResources("[{\"windowType\":\"Kitchen.TRateUSWindow\",\"modelType\":\"Kitchen.RateUSModel\",\"presenterType\":\"Kitchen.RateUSPresenter\"},"
                + "{\"windowType\":\"Kitchen.NoSuchWindow\",\"modelType\":\"Kitchen.RateUSModel\",\"presenterType\":\"Kitchen.RateUSPresenter\"}]");

            var error = Assert.Throws<ArgumentException>(() => new UIBinder("bad.json", resources, new DiContainer()));

            Assert.Contains("Kitchen.NoSuchWindow", error.Message);
            // The error names the missing type and its zero-based record index, which is 1.
            Assert.Contains("bindingIndex=1", error.Message);
        }

        /// <summary>
        /// Returns the same text for any path. The other loads return null or default.
        /// </summary>
        private class TextResources : IResourceManager
        {
            private readonly string _text;

            public TextResources(string text)
            {
                _text = text;
            }

            public string loadText(string path)
            {
                return _text;
            }

            public T load<T>(string path) where T : UnityEngine.Object
            {
                return null;
            }

            public T createInstanceAndGetComponent<T>(string path)
            {
                return default(T);
            }
        }
    }
}
