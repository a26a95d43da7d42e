/*
 * Handles bonus level start. It parses location id l as an integer and reads instance id i through
 * ToString, then calls startAction on an SBonusLevelController built with the request and
 * callback.
 */
using Engine.Net;
using UnityEngine;
using System;

namespace Server
{
    public static class BonusLevelStartExecuter
    {
        public static void execute(URLRequest request, Action<object, URLRequest> onComplete)
        {
            Debug.Log("BonusLevelStartExecuter => incoming params " + request.data);

            
            SUtils.debugParams(request, "blc");

            int locationId = int.Parse(request.data["l"].ToString());
            string instanceId = request.data["i"].ToString();

            SBonusLevelController controller = new SBonusLevelController(request, onComplete);            
            controller.startAction(locationId, instanceId); 
        }
    }
}
