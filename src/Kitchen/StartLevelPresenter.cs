/*
 * Forwards view button presses to the IStartLevelModel, which does the work and closes the window.
 * init must run first because it stores the model. Invite runs behind an online check and logs in
 * first when needed.
 */
using Engine;
using System.Xml;
using System.Collections.Generic;
using Engine.Ext;
using Zenject;
using Models;
using app;


namespace Kitchen
{
    public class StartLevelPresenter : IStartLevelPresenter
    {
        private IStartLevelModel _model;
    
        [Inject]
    private ILog _log;

		public IStartLevelModel model { get { return _model; } }

        public StartLevelPresenter() { }

        public void init(IWindowModel model, IWindowView view)
        {
            // The as cast leaves _model null if the window model is not an IStartLevelModel, and
            // every later call would then throw.
            _model = model as IStartLevelModel;
        }

        public void playPressed(XmlNode[] boosters, XmlNode[] premium)
        {
            _model.play(boosters, premium);
        }

        public void shopPressed()
        {
            _model.shop();
        }

        public void invitePressed()
        {
			OnlineChecker.checkOnline( () => 
			{
		        if(_model.isFbConnected)
		        {
		            _model.invite();
		        }
		        else
		        {
		            // The invite is sent after the login callback whatever its bool result.
		            _model.fbLogin( (b) => {
		                _model.invite();}
		            );
		        }
			});
        }

        public void tryRecipePressed(XmlNode model)
        {
            _model.tryRecipe(model);
        }

        public void buyPremiumFoodPressed(XmlNode model)
        {
            _model.buyPremiumFood(model);
        }

        public void challengeFriendPressed( string uid )
        {
            _model.challengeFriend( uid );
        }

        public void closePressed()
        {
            _model.close();
        }

        public void destroy()
        {

        }

        public void connectPressed()
        {
            // The window closes after the login attempt, whether or not it succeeded.
            _model.fbLogin( (b) => {_model.close();});
        }

        public List<FriendListData> getFriendsData()
        {
        
			// model.level is the location id, so friends are looked up by location.
			return Game.instance.user.getFriendsDataForChallenge(_model.level.ToString());
        }
    }
}
