/*
 * Polls IReachability from a coroutine run on the injected host, and reports the connection state
 * through OnChanged under the field name "isOnline". The loop reads the state, raises OnChanged
 * with the previous and current values, then waits the configured interval before checking again.
 * init can be called again: it stops the running loop first, so only one loop polls at a time.
 */
using System;
using System.Collections;
using Engine;
using Engine.Net;
using UnityEngine;

/// <summary>
/// Checks the reachability every NetConfig.connectionCheckInterval seconds in a coroutine.
/// </summary>
public class CheckConnectionHelper : ICheckConnectionHelper
{
    public const string FIELD_IS_ONLINE = "isOnline";

    private readonly IReachability _reachability;
    private readonly ICoroutineHost _coroutineHost;
    private readonly NetConfig _config;

    private Coroutine _checking;

    public Action<string, object, object> OnChanged { get; set; }

    public CheckConnectionHelper(IReachability reachability, ICoroutineHost coroutineHost, NetConfig config)
    {
        _reachability = reachability;
        _coroutineHost = coroutineHost;
        _config = config;
    }

    public void init()
    {
        if (_checking != null)
        {
            _coroutineHost.StopCoroutine(_checking);
        }
        _checking = _coroutineHost.StartCoroutine(check());
    }

    /// <summary>
    /// Reads the platform state at once instead of waiting for the next check.
    /// </summary>
    public bool getConnectionSatusImmediately()
    {
        return _reachability.isReachable;
    }

    private IEnumerator check()
    {
        // Null until the first check, so the first OnChanged carries null as its old value.
        bool? online = null;
        while (true)
        {
            bool now = _reachability.isReachable;
            // Raised at every check: its listeners skip an unchanged state themselves
            // (MonetizedAdsController) or retry until done (Game.initProducts).
            object old = online;
            online = now;
            if (OnChanged != null)
            {
                OnChanged(FIELD_IS_ONLINE, old, now);
            }
            yield return new WaitForSeconds(_config.connectionCheckInterval);
        }
    }
}
