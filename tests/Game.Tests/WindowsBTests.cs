using System;
using System.Linq;
using Engine;
using Engine.Cache;
using Engine.Localization;
using Engine.Time;
using Kitchen;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    ///     Windows of the second half of src/Kitchen opened from their ui.json records through the
    ///     window framework as ProjectInstaller binds it.
    /// </summary>
    public class WindowsBTests : TestBase
    {
        private readonly DiContainer _container = new DiContainer();
        private readonly IUIManager _uiManager;

        public WindowsBTests()
        {
            _container.Bind<ILog>().To<Log>().AsSingle();
            _container.Bind<ITime>().To<Engine.Time.Time>().AsSingle();
            _container.Bind<ITimersManager>().To<TimersManager>().AsSingle();
            _container.Bind<IResourceLoader>().To<ResourceLoader>().AsSingle();
            _container.Bind<IResourceManager>().To<ResourceManager>().AsSingle().WithArguments("config/resourceManager.json", "Assets/ResourcesForAssetBundles/");
            _container.Bind<IUIView>().FromComponentInNewPrefabResource("UI/UIView").AsSingle();
            _container.Bind<IUIManager>().To<UIManager>().AsSingle();
            _container.Bind<ILanguageSource>().To<LanguageSource>().AsSingle();
            _container.Bind<IFileCache>().To<FileCache>().AsSingle().WithArguments(string.Empty);
            _container.Bind<ILocalization>().To<Localization>().AsSingle().WithArguments("config/");
            _container.Bind<UIBinder>().AsSingle().WithArguments("config/ui.json");
            _container.Resolve<UIBinder>();
            _container.Resolve<ILanguageSource>().activeLanguage = "en";
            _uiManager = _container.Resolve<IUIManager>();
        }

        [Fact]
        public void UpdateCountdownShowsTheTimeLeftAndClosesAtZero()
        {
            var timers = _container.Resolve<ITimersManager>();
            var window = _uiManager.showWindow(typeof(WarningUpdateWindow), -1);
            ((WarningUpdateModel)window.model).seconds = 62;
            PlayerLoop.Frame();
            var text = ((TWarningUpdateView)window.view).timerTextField;
            Assert.Equal("1:02", text.text);

            for (int i = 0; i < 62; i++)
            {
                PlayerLoop.Advance(1);
                timers.update();
            }
            Assert.Equal("0:01", text.text);
            Assert.NotNull(_uiManager.findWindow(typeof(WarningUpdateWindow)));

            PlayerLoop.Advance(1);
            timers.update();
            Assert.Equal("0:00", text.text);
            Assert.Null(_uiManager.findWindow(typeof(WarningUpdateWindow)));
        }

        [Fact]
        public void PurchaseResultShowsTheOutcomeAndAnswersOk()
        {
            object answer = null;
            var window = _uiManager.showWindow(typeof(PurchaseResultWindow), -1, (sender, result) => answer = result).setData(true);
            PlayerLoop.Frame();

            var texts = window.view.getGameObject().GetComponentsInChildren<Text>().Select(x => x.text).ToList();
            Assert.Contains("Purchase complete", texts);
            Assert.Contains("Next", texts);

            ((MessageBoxView)window.view).okPressed();
            Assert.Equal("ok", answer);
            Assert.Equal(0, _uiManager.openCount);
        }

        [Theory]
        [InlineData(typeof(NoConnectionWindow))]
        [InlineData(typeof(TViralQuest))]
        [InlineData(typeof(TTournamentInfo))]
        [InlineData(typeof(TOpenBlockpostWindow))]
        [InlineData(typeof(TUseVipStatus))]
        [InlineData(typeof(TSecondOffer))]
        public void NoticeOpensFromItsRecordAndClosesWithoutResult(Type windowType)
        {
            object answer = "none";
            var window = _uiManager.showWindow(windowType, -1, (sender, result) => answer = result);
            PlayerLoop.Frame();

            ((NoConnectionView)window.view).closePressed();
            Assert.Null(answer);
            Assert.Equal(0, _uiManager.openCount);
        }
    }
}
