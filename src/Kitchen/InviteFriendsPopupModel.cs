/*
 * Model for the invite-friends popup. receive posts an analytics event, starts a friend invite and
 * closes the window with a RESULT_RECEIVE result. close closes it with RESULT_CANCEL. The UI
 * manager arrives through the constructor, but the social manager is field-injected and stays null
 * until injection runs.
 */
using System;
using Engine;
using Social;
using Zenject;
using analytics;

namespace Kitchen
{
    public class InviteFriendsPopupModel : IInviteFriendsPopupModel
    {
        [Inject, UsedImplicitly]
        private readonly ISocialManager _socManager;
        private readonly IUIManager _uiManager;

        public InviteFriendsPopupModel(IUIManager uiManager)
        {
            _uiManager = uiManager;
        }

        public Action<string, object, object> OnChanged { get; set; }

        public void init()
        {
        }

        public void receive()
        {
            DevToDevController.postEvent("typeFbPost5");
            // The window closes right away, without waiting for the invite callback, which is
            // empty.
            _socManager.inviteFriend(b =>{});
            _uiManager.closeWindow(this, new Result("RESULT_RECEIVE"));
        }

        public void close()
        {
            _uiManager.closeWindow(this, new Result("RESULT_CANCEL"));
        }

        public void destroy()
        {
        }

        /// <summary>
        /// Carries the close reason as a string, whose expected values are the CANCEL and RECEIVE
        /// constants.
        /// </summary>
        public class Result
        {
            public const string CANCEL = "RESULT_CANCEL";
            public const string RECEIVE = "RESULT_RECEIVE";
            public readonly string type;

            public Result(string type)
            {
                this.type = type;
            }
        }
    }
}
