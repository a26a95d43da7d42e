using System;
using Engine;
using UnityEngine;

/// <summary>
/// Runs an action that needs the network only when the device is online.
/// </summary>
public static class OnlineChecker
{
    /// <summary>
    /// Opens the no-connection window; set by Game.
    /// </summary>
    public static IUIManager _uiManager;

    /// <summary>
    /// Named, not typed: the window joins the build with the Kitchen windows.
    /// </summary>
    private const string NO_CONNECTION_WINDOW = "Kitchen.NoConnectionWindow";

    /// <summary>
    /// Online: runs onOnline at once. Offline: drops it and, when showNoConnection is set (the
    /// player asked for it), opens the no-connection window if it is not open yet; background
    /// requests pass false and fail silently.
    /// </summary>
    public static void checkOnline(Action onOnline, bool showNoConnection = true)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            onOnline();
            return;
        }

        if (!showNoConnection || _uiManager == null)
        {
            return;
        }
        Type window = ReflectionHelper.findType(NO_CONNECTION_WINDOW);
        if (_uiManager.findWindow(window) == null)
        {
            _uiManager.showWindow(window, WindowLayer.UNDEFINED);
        }
    }
}
