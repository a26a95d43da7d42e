/*
 * Holds a player's or friend's profile and map progress, both filled from server JSON by
 * initialization. Profile fields come from the friend object. Progress comes from a separate
 * object: its "m" array holds one entry per regular location, indexed by location id, and its "bm"
 * part is parsed into bonus levels keyed by id. getLocationScore reads the "g" value from either
 * store, and age is derived from the birthday string.
 */
using utils;
using LitJson;
using System.Collections.Generic;

namespace Models
{
    public class BaseUser : app.IDynamicLanguage
    {
		protected readonly Engine.ILog _log;

        public string uid;
        public string lastname;

        private int _currentFloor;
        private string _firstname;
        private string _gender;
        private string _imageUrl;
        private string _bigImageUrl;
        protected System.Collections.Generic.List<LitJson.JsonData> _mapProgres = new System.Collections.Generic.List<LitJson.JsonData>();

		protected Dictionary<int, JsonData> _bonusLevels;

        public int _vipStatus;

		public BaseUser(Engine.ILog log)
		{
			_log = log;
		}

        public int currentFloor
        {
            get { return _currentFloor; }
            set
            {
                _currentFloor = value;
            }
        }

        public string firstname
        {
            get { return _firstname; }
            set { _firstname = value; }
        }

        public string gender
        {
            get { return _gender; }
            set { _gender = value; }
        }

        public string imageUrl
        {
            get { return _imageUrl; }
            set { _imageUrl = value; }
        }

		public string bigImageUrl
		{
			get { return _bigImageUrl; }
			set { _bigImageUrl = value; }
		}

		public int level
        {
            get;
			set;
        }

		public bool isVip {
			get {
				return _vipStatus != 0;
			}
		}
			
		/// <summary>
		/// Either argument may be null. A null or empty progress object leaves earlier progress
		/// untouched, and "v" is optional, so a missing key keeps the previous VIP status.
		/// </summary>
		public virtual void initialization(JsonData friendData,  JsonData mapProgres = null)
        {
            if (friendData != null)
            {
                this.uid = (string)friendData["id"];
                this.firstname = (string)friendData["firstname"];
                this.lastname = (string)friendData["lastname"];
                this.imageUrl = (string)friendData["imageUrl"];
				this.bigImageUrl = (string)friendData["bigImageUrl"];
                this.gender = (string)friendData["gender"];
				this._birthday = (string)friendData["birthday"];
            }

			if (mapProgres != null && mapProgres.Count != 0) {
				_mapProgres.Clear();
				_mapProgres.AddRange (mapProgres["m"].toArray());
				this.level = (int)mapProgres ["c"];
				_bonusLevels = MUserParsingHelper.parseBonusLevels(mapProgres["bm"]);
				if (mapProgres.hasOwnProperty("v")) {
					_vipStatus = (int) mapProgres ["v"];
				}

            }
        }

		/// <summary>
		/// locIdTxt must parse as an int or int.Parse throws. A regular id beyond the progress
		/// list, or a bonus id missing from the dictionary, scores 0; with three progress entries,
		/// id "3" returns 0.
		/// </summary>
		public int getLocationScore(string locIdTxt, bool isBonus)
		{
			int locId = int.Parse (locIdTxt);
			if (isBonus)
			{
				return _bonusLevels == null ? 0 : (_bonusLevels.ContainsKey(locId) ? (int)_bonusLevels[locId]["g"] : 0);
			}
			return _mapProgres == null ? 0 : (_mapProgres.Count > locId ? (int)_mapProgres [locId]["g"] : 0);
		}

		public virtual void changeLanguage(){}

		public int age
		{
			get 
			{
				System.DateTime birthday2;

				// An unparseable or null birthday yields 0. Otherwise the elapsed days are divided
				// by the constant, and the int cast truncates toward zero.
				if (System.DateTime.TryParse(_birthday, out birthday2))
				{
					return  (int)((System.DateTime.Now - birthday2).TotalDays / 365.2424926757812);
				}
				else
				{
					return 0;
				}
			}
		}
		private string _birthday;
			public string birthday {
			get {
				return _birthday;
			}

		}
    }
}
