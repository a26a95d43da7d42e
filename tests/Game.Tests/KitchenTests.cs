using System.Xml;
using Engine;
using Engine.Cache;
using stat;
using tutorialLib;
using UnityEngine;
using Xmls;
using Customization.restaurant;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    ///     The kitchen half of the level issue: the tutorial overlay and the level statistics as
    ///     ProjectInstaller binds them. The level itself joins with the big cycle.
    /// </summary>
    public class KitchenTests : TestBase
    {
        private readonly DiContainer _container = new DiContainer();

        public KitchenTests()
        {
            _container.Bind<ILog>().To<Log>().AsSingle();
            _container.Bind<IResourceLoader>().To<ResourceLoader>().AsSingle();
            _container.Bind<IResourceManager>().To<ResourceManager>().AsSingle().WithArguments("config/resourceManager.json", "");
            _container.Bind<IFileCache>().To<FileCache>().AsSingle().WithArguments(string.Empty);
            _container.Bind<IXmlsAdapter>().To<XmlsAdapter>().AsSingle();
            _container.Bind<GameXmlWrapper>().AsSingle();
            _container.Bind<Tutorial>().AsSingle();
            _container.Bind<StatisticsManagerBriviRio>().AsSingle();
        }

        [Fact]
        public void TutorialStepShowsItsTextAndHoleAndItsButtonMovesOn()
        {
            var tutorial = _container.Resolve<Tutorial>();
            var ui = new GameObject("UIView");
            tutorial.initialization(ui.transform);
            Assert.False(tutorial.Visible);

            int next = 0;
            tutorial.Visible = true;
            tutorial.createMask(TutorialClickTypes.OnPointerClick, 80, new Vector2(100, 50), "top", "Serve the guest",
                Vector2.zero, () => next++, "Next", 0, 0, true, new Vector2(0, 10));
            var view = tutorial.tutorialView;
            Assert.Equal("Serve the guest", view.text.text);
            Assert.Equal(new Vector2(100, 60), (Vector2)view.hole.position);
            Assert.Equal(160, view.hole.sizeDelta.x);
            view.button.onClick.Invoke();
            Assert.Equal(1, next);

            // A step without a target or handler covers the whole screen and has no button.
            tutorial.createMask(TutorialClickTypes.NoneClick, 0, null, string.Empty, "Well done", Vector2.zero, null, null, 0, 0, false, Vector2.zero);
            Assert.False(view.hole.gameObject.activeSelf);
            Assert.False(view.button.gameObject.activeSelf);
            Assert.True(tutorial.Visible);
        }

        [Fact]
        public void LevelStatisticsNameTheGameAndTellBoostersFromDevices()
        {
            _container.Resolve<GameXmlWrapper>().load();
            var statistics = _container.Resolve<StatisticsManagerBriviRio>();
            statistics.createGameGUID();
            string game = statistics.getGameGUID();
            statistics.addTagPlace = "startlevel";
            statistics.addExpendedItem(new StatisticsManagerBriviRio.BuyStat { currency = "life", type = "energy", amount = 5 });

            Assert.Equal(game, statistics.events[0]["game"]);
            Assert.Equal("startlevel", statistics.events[0]["place"]);
            statistics.createGameGUID();
            Assert.NotEqual(game, statistics.getGameGUID());
            // 202 is chosen before a level, 205 used in it, 101 is a frying pan.
            Assert.Equal("prelevel", statistics.checkItemSubtype(202));
            Assert.Equal("ingame", statistics.checkItemSubtype(205));
            Assert.Null(statistics.checkItemSubtype(101));
        }
    }
}
