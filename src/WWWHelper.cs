/*
 * Downloads a URL inside a coroutine while enforcing two limits: an overall time budget and a
 * maximum stall with no change in progress. It polls once per frame, then reports the error text
 * and the request object to the callback.
 */
using System.Collections;
using UnityEngine.Networking;
using UnityEngine;
using System;

public static class WWWHelper
{
    public static IEnumerator loadAccountingTimeout(string url, float totalTimeoutSec, float timeoutWithoutProgressSec, Action<string, WWW> result)
    {
        WWW www = new WWW(url);

        float startTime = Time.time;
        float lastProgressUpdateTime = startTime;
        float lastProgress = www.progress;

        bool isTimeout = false;
        string error = "";

        while (!www.isDone)
        {
            float currentTime = Time.time;

            if (lastProgress != www.progress)
            {
                lastProgress = www.progress;
                lastProgressUpdateTime = currentTime;
            }

            // Times use scaled game time. With totalTimeoutSec 10 and timeoutWithoutProgressSec 3,
            // a download stuck at the same progress from second 2 breaks at second 5.
            if (currentTime - startTime >= totalTimeoutSec)
            {
                error = "break by total timeout";
                isTimeout = true;
                break;
            }

            if (currentTime - lastProgressUpdateTime >= timeoutWithoutProgressSec)
            {
                error = "break by progress timeout";
                isTimeout = true;
                break;
            }

            yield return null;
        }
        
        if (isTimeout)
        {
            // A timed-out request is disposed here, yet it is still passed to the callback along
            // with the timeout message.
            www.Dispose();
        }
        else
        {
            error = www.error;
        }

        if (result != null)
        {
            result(error, www);
        }
    }
}
