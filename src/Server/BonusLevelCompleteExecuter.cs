/*
 * Handles bonus level completion. It logs the raw parameters, reads l and g as integers and t as
 * text, then calls completeAction on an SBonusLevelController built with onComplete. The casts
 * require l and t to arrive as strings, while g goes through ToString.
 */
using Engine.Net;
using UnityEngine;
using System;

namespace Server
{
    public static class BonusLevelCompleteExecuter
    {
        public static void execute(URLRequest request,  Action<object, URLRequest> onComplete)
        {
            Debug.Log("BonusLevelCompleteExecuter => incoming params " + request.data);

            
            SUtils.debugParams(request, "blc");

            SBonusLevelController controller = new SBonusLevelController(request, onComplete);            
            controller.completeAction(
                int.Parse((string)request.data["l"]),
                int.Parse(request.data["g"].ToString()),
                (string)request.data["t"],
                false);
        }
    }
}
