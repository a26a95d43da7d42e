/*
 * Keeps quiz state. enabled becomes true when the game XML has a quiz node. parseServerData stores
 * the server's "q" data and, if present, the user's "t" tutorial state. The first instance
 * constructed is kept in the static instance field.
 */
using UnityEngine;
using Zenject;
using utils;
using LitJson;
using Engine;
using System.Xml;
using Xmls;

namespace Models
{
    public class InteractWithQuiz
    {
        public static InteractWithQuiz instance;

        public bool enabled;

        private readonly GameXmlWrapper _gameXml;
        private readonly ILog _log;

        private JsonData _initServerData;

        private JsonData _tutorialState;

        public InteractWithQuiz(GameXmlWrapper gameXml, ILog log)
        {
			_gameXml = gameXml;
			_log = log;
			parseXML ();
			// Instances created later do not replace the static one.
			if (instance == null) {
				instance = this;
			}
        }

        /// <summary>
        /// Opens the quiz screen from a quiz message. This program holds no quiz screen, so the
        /// request is only logged.
        /// </summary>
        public void openQuizInterface()
        {
            _log.logWarning("quiz interface requested: this program has no quiz screen");
        }

        void parseXML()
        {
            XmlNode node = _gameXml["quiz"];

			if (node != null)
			{
				enabled = true;
			}
        }

        public void parseServerData(JsonData data)
        {
            if(data.hasOwnProperty("q"))
            {
                _initServerData = data["q"];
                // Data that holds "q" is expected to hold "u" as well, since "u" is read without a
                // check.
                if(data["u"].hasOwnProperty("t"))
                    _tutorialState = data["u"]["t"];
            }
        }

        public void checkState()
        {
        }
    }
}
