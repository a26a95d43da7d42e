using System.Linq;
using Engine;
using Engine.Cache;
using Engine.Localization;
using Kitchen;
using UnityEngine;
using Xmls;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    ///     Windows of the first half of src/Kitchen opened from their ui.json records through the
    ///     window framework as ProjectInstaller binds it.
    /// </summary>
    public class WindowsATests : TestBase
    {
        private readonly DiContainer _container = new DiContainer();
        private readonly IUIManager _uiManager;

        public WindowsATests()
        {
            _container.Bind<ILog>().To<Log>().AsSingle();
            _container.Bind<IResourceLoader>().To<ResourceLoader>().AsSingle();
            _container.Bind<IResourceManager>().To<ResourceManager>().AsSingle().WithArguments("config/resourceManager.json", "Assets/ResourcesForAssetBundles/");
            _container.Bind<IUIView>().FromComponentInNewPrefabResource("UI/UIView").AsSingle();
            _container.Bind<IUIManager>().To<UIManager>().AsSingle();
            _container.Bind<ILanguageSource>().To<LanguageSource>().AsSingle();
            _container.Bind<IFileCache>().To<FileCache>().AsSingle().WithArguments(string.Empty);
            _container.Bind<ILocalization>().To<Localization>().AsSingle().WithArguments("config/");
            _container.Bind<LangsXmlWrapper>().AsSingle();
            _container.Bind<UIBinder>().AsSingle().WithArguments("config/ui.json");
            _container.Resolve<UIBinder>();
            _uiManager = _container.Resolve<IUIManager>();
        }

        [Fact]
        public void ForcedUpdateBoxCannotBeClosedAndItsButtonAnswersOk()
        {
            object answer = null;
            var window = _uiManager.showWindow(typeof(TMessageBoxWindow), -1, (sender, result) => answer = result)
                .setData("Update", "A new version is out", "Update");
            ((IMessageBoxModel)window.model).disableClose = true;
            PlayerLoop.Frame();

            var view = (MessageBoxView)window.view;
            var texts = view.GetComponentsInChildren<UnityEngine.UI.Text>().Select(x => x.text).ToList();
            Assert.Contains("A new version is out", texts);
            Assert.False(view.transform.Find("_closeButton").gameObject.activeSelf);

            view.closePressed();
            Assert.Null(answer);
            Assert.Equal(1, _uiManager.openCount);

            view.okPressed();
            Assert.Equal("ok", answer);
            Assert.Equal(0, _uiManager.openCount);
        }

        [Fact]
        public void LanguagePickerChangesTheActiveLanguageAndCloses()
        {
            _container.Resolve<LangsXmlWrapper>().load();
            var languageSource = _container.Resolve<ILanguageSource>();
            languageSource.activeLanguage = "en";
            object answer = null;
            var window = _uiManager.showWindow(typeof(LangsWindow), -1, (sender, result) => answer = result);
            PlayerLoop.Frame();

            var items = window.view.getGameObject().GetComponentsInChildren<LangItemView>().Where(x => x.OnLangClicked != null).ToList();
            Assert.Equal(2, items.Count);
            items.Single(x => x.flags.Single(f => f.name == "ru").enabled).langPressed();

            Assert.Equal("ru", languageSource.activeLanguage);
            Assert.Equal(true, answer);
            Assert.Null(_uiManager.findWindow(typeof(LangsWindow)));
        }

        [Fact]
        public void AgreementIsAskedUntilThePlayerAgrees()
        {
            AgreementPopupWindow.show(_uiManager);
            var window = _uiManager.findWindow(typeof(AgreementPopupWindow));
            Assert.NotNull(window);

            ((AgreementPopupView)window.view).termsPressed();
            Assert.Contains(string.Format(AppConstants.TERMS_LINK, ""), Application.openedUrls);

            ((AgreementPopupView)window.view).agreePressed();
            Assert.Equal(0, _uiManager.openCount);

            AgreementPopupWindow.show(_uiManager);
            Assert.Equal(0, _uiManager.openCount);
        }
    }
}
