/*
 * Model for the level goals popup that closes its own window through the UI manager. It also
 * defines the nested Result type.
 */
using System;
using Engine;
using Models;

namespace Kitchen
{
    public class LevelGoalsModel : ILevelGoalsModel
    {
        private readonly IUIManager _uiManager;

        /// <summary>
        /// Result pairs a result type string, with CANCEL as one named value, and an optional MItem
        /// that defaults to null.
        /// </summary>
        public class Result
        {
            public const string CANCEL = "RESULT_CANCEL";

            public readonly string type;
            public readonly MItem item;

            public Result(string type, MItem item = null)
            {
                this.type = type;
                this.item = item;
            }
        }

        public LevelGoalsModel(IUIManager uiManager)
        {
            _uiManager = uiManager;
        }

        public Action<string, object, object> OnChanged { get; set; }

        public void init()
        {
        }

        public void destroy()
        {
        }

        public void close()
        {
            _uiManager.closeWindow(this);
        }
    }
}
