/*
 * Starts a normal level. After logging, it parses level id l and passes it with instance id i to
 * SLevelController.startAction, with 0 and false fixed as the first and last arguments.
 */
using Engine.Net;
using UnityEngine;
using System;

namespace Server
{
    public static class LevelStartExecuter
    {
        public static void execute(URLRequest request,  Action<object, URLRequest> onComplete)
        {
            Debug.Log("LevelStartExecuter => incoming params " + request.data);

            
            SUtils.debugParams(request, "ls");

            SLevelController controller = new SLevelController(request, onComplete);
            controller.startAction(0, int.Parse(request.data["l"].ToString()), (string)request.data["i"], false);
        }
    }
}
