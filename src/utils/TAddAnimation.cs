/*
 * Spawns countClip copies of a named clip under a parent and tweens each one linearly from
 * fromClip's world position to toClip's. Each copy is destroyed when it arrives. Durations grow by
 * 0.1 s per copy, so the copies land staggered, and only the last copy's completion runs
 * finishHandler.
 */
using System;
using DigitalRuby.Tween;
using UnityEngine;

namespace utils {
    public static class TAddAnimation {
        private static Action<ITween<Vector3>> ags;

        public static void addAnimations(mwUtils mwutils, string picName, Transform fromClip,
                                         Transform toClip, int countClip = 5, Transform parentElement = null,
                                         Action finishHandler = null) {
            var startPosition = fromClip.position;
            var endPosition = toClip.position;

            if (parentElement == null) {
                // With no parent given, the copies are attached to the target clip itself.
                parentElement = toClip;
            }

            for (var i = 0; i < countClip; i++) {
                // Copy 0 takes 0.5 s and copy 4 of the default five takes 0.9 s, so the copy
                // carrying the callback is the last to finish.
                var time = 0.5f + 0.1f * i;
                var callback = i == countClip - 1 ? finishHandler : null;
                var idleEffect = mwutils.findMovieClip(picName);
                UnityAdapter.addChild(parentElement, idleEffect, false);
                toClip.gameObject.Tween(idleEffect, startPosition,
                    endPosition, time, TweenScaleFunctions.Linear,
                    progress =>
                    {
                        // The tween key is the spawned copy, so both callbacks cast it back to
                        // move or destroy that copy.
                        var cont = (Transform) progress.Key;
                        cont.position = progress.CurrentValue;
                    },
                    completition =>
                    {
                        var item = (Transform) completition.Key;
                        UnityEngine.Object.Destroy(item.gameObject);
                        if (callback != null) {
                            callback();
                        }
                    });
            }
        }
    }
}
