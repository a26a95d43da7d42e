using System.Collections;
using Engine;
using LitJson;
using LogSupport.helpers;
using Net;
using UnityEngine;
using utils;

namespace LogSupport
{
    /// <summary>
    ///     After the resource log goes to support, asks the server every POLL_SECONDS for the
    ///     resources support granted ("d") and adds them to the user once; a new request is allowed
    ///     again after that. A poll still running when the game closes goes on at the next start.
    /// </summary>
    public class ResourcesAccruingController : IResourcesAccruingController
    {
        private const string POLLING_KEY = "resourcesPolling";
        private const float POLL_SECONDS = 60;

        private readonly IServerFacade _serverFacade;
        private readonly ICoroutineHost _coroutineHost;
        private Coroutine _polling;

        public ResourcesAccruingController(IServerFacade serverFacade, ICoroutineHost coroutineHost)
        {
            _serverFacade = serverFacade;
            _coroutineHost = coroutineHost;
        }

        public bool allowSendRequest
        {
            get { return _polling == null; }
        }

        public void init()
        {
            if (PlayerPrefs.GetInt(POLLING_KEY) == 1)
            {
                startPollingServer();
            }
        }

        public void startPollingServer()
        {
            PlayerPrefs.SetInt(POLLING_KEY, 1);
            _polling = _coroutineHost.StartCoroutine(poll());
        }

        private IEnumerator poll()
        {
            while (PlayerPrefs.GetInt(POLLING_KEY) == 1)
            {
                _serverFacade.askResources(onReply, null);
                yield return new WaitForSeconds(POLL_SECONDS);
            }
        }

        private void onReply(object reply)
        {
            var data = (JsonData) reply;
            if (data.hasOwnProperty("d"))
            {
                PlayerPrefs.SetInt(POLLING_KEY, 0);
                _polling = null;
                ResourcesAccruingHelper.updateUserResources(data);
            }
        }
    }
}
