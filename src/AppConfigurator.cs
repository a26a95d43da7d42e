/*
 * Scales the map sprite so it covers the main camera's orthographic view. When Zenject injects the
 * container, it passes the user id to logging and fills USER_ID in flash vars. Only after that
 * does it build the UI binder and start the game.
 */
using System.Linq;
using app;
using Engine;
using externalLib;
using LogSupport;
using UnityEngine;
using Zenject;
using Engine.Guid;


public class AppConfigurator : MonoBehaviour
{

    private DiContainer Container;

    private void Awake()
    {
        var sr = GetComponent<SpriteRenderer>();
        var mapSize = sr.sprite.bounds.size.x;
        var mapLen = sr.sprite.bounds.size.y;
        var screenHeight = Camera.main.orthographicSize * 2.0f;
        float screenWidth = screenHeight * Screen.width / Screen.height;

        var scale = Vector3.one;

        float scaleHeight = screenHeight / mapLen;
        float scaleWidth = screenWidth / mapSize;

        // cover screen completely (map may be cropped on some sides)
        if (scaleWidth > scaleHeight) {
            scale *= scaleWidth;
        } else {
            scale *= scaleHeight;
        }

        this.transform.localScale = scale;
    }

    [Inject]
    public void Construct(DiContainer conatiner)
    {
        Container = conatiner;
        var log = Container.Resolve<LogManager>();
        var userGuidProvider = Container.Resolve<Engine.Guid.IUserGuidProvider>();
        var userId = userGuidProvider.getGuid();
        log.setUserId(userId);

        configureFlashVars();
        // Resolved only for what its construction does; the instance is not kept.
        Container.Resolve<UIBinder>();

        var game = Container.Resolve<IGame>();
        game.start();
    }

    private void configureFlashVars()
    {
        var fv = Container.Resolve<FlashVars>();
        if (fv.getVar(FlashVars.USER_ID) == null) // no init data from server
        {
            var userGuidProvider = Container.Resolve<IUserGuidProvider>();
            fv.setVar(FlashVars.USER_ID, userGuidProvider.getGuid());
        }
    }


}
