/*
 * Serves the energy request of the local server. It brings the user's energy up to date, saves the
 * user, and then hands the request back through the callback with a JSON reply built from the
 * user's current energy and energy time.
 */
using System;
using Engine.Net;
using LitJson;

namespace Server
{
    /// <summary>
    ///     The products (energy) restored over time.
    /// </summary>
    public class SProductController : IHaveResponse
    {
        private readonly Action<object, URLRequest> _onComplete;
        private readonly URLRequest _request;

        public SProductController(URLRequest request, Action<object, URLRequest> callback)
        {
            _onComplete = callback;
            _request = request;
        }

        /// <summary>
        /// Adds the energy restored since the energy time and replies {"u":{"e":energy,"et":time}}.
        /// </summary>
        public void energyAction()
        {
            LocalServer.instance.user.updateEnergy();
            LocalServer.instance.user.save();
            // The reply is built only after the update and save, so the energy and time it reports
            // are the updated ones.
            _onComplete(createResponse(), _request);
        }

        public string createResponse()
        {
            return JsonMapper.ToJson(new WrapperResponse
            {
                response = new UserResponce
                {
                    u = new UserBodyResponce
                    {
                        e = LocalServer.instance.user.getEnergy(),
                        et = LocalServer.instance.user.getEnergyTime()
                    }
                }
            });
        }
    }
}
