/*
 * Presenter for the gift window. It reports the social login state and turns the current user's
 * app friends into FriendListData sorted by level. It also starts a login on request and forwards
 * close presses to the model; the view passed to init is ignored.
 */
using Engine;
using LitJson;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using app;
using Social;
using Zenject;

namespace Kitchen
{
    public class GiftWindowPresenter : IGiftWindowPresenter, IWindowPresenter
    {
        [Inject]
        private ISocialManager _socManager;

        private IGiftWindowModel _model;

        public GiftWindowPresenter()
        {
        }

        public IGiftWindowModel model
        {
            get { return _model; }
        }

        public void init(IWindowModel model, IWindowView view)
        {
            _model = (IGiftWindowModel)model;
        }

        public bool isFbConnected
        {
            get { return _socManager.isLoggedIn; }
        }

        public void destroy()
        {

        }

        public List<FriendListData> getFriendsData()
        {
            // Levels are stored one higher than the user's and then sorted highest first, so
            // levels 3 and 7 become 8 and 4 in that order; equal levels keep their input order.
            List<FriendListData> friends = getFriendListData(Game.instance.user.appFriends, true);
            friends = friends.OrderByDescending(x => x.level).ToList();
            
            return friends;
        }

        /// <summary>
        /// A null list gives an empty result. Entries from a list that is not marked as app friends
        /// get level -1, and names join first and last name with one space.
        /// </summary>
        private List<FriendListData> getFriendListData(List<BaseUser> array, bool isApp)
        {
            List<FriendListData> friendList = new List<FriendListData>();
            if (array != null)
            {
                foreach (var friendData in array)
                {
                    FriendListData friend = new FriendListData();
                    friend.level = isApp ? (friendData.level + 1) : -1;
                    friend.iconUrl = friendData.bigImageUrl;
                    friend.name = friendData.firstname + ' ' + friendData.lastname;
                    friend.id = friendData.uid;

                    friendList.Add(friend);
                }
            }

            return friendList;
        }

        /// <summary>
        /// The callback receives the login result; GiftWindowView passes setPanelStatus so the
        /// panels switch when it arrives.
        /// </summary>
        public void connectFbPressed(Action<bool> callback)
        {
            _socManager.login(callback);
        }

        public void closePressed()
        {
            _model.close();
        }
    }
}
