/*
 * Model for the hint popup shown after a loss. setData stores a picture id and a text, which the
 * presenter reads through GetPicID and GetText. close asks the UI manager to close this window
 * with a null result.
 */
using System;
using Engine;

namespace Kitchen
{
    public class HintsAfterLooseModel : IHintsAfterLooseModel
    {
        private readonly IUIManager _uiManager;
        private readonly Xmls.GameXmlWrapper _gameXml;

        public HintsAfterLooseModel(IUIManager uiManager, Xmls.GameXmlWrapper gameXml)
        {
            _uiManager = uiManager;
            _gameXml = gameXml;
        }

        public Action<string, object, object> OnChanged { get; set; }

        private string _picID;
        private string _text;

        /// <summary>
        /// These values must be set before the view's Start runs, because it parses the picture id
        /// as an index.
        /// </summary>
        public void setData(string picID, string text)
        {
            _picID = picID;
            _text = text;
        }

        public string GetPicID()
        {
            return _picID;
        }

        public string GetText()
        {
            return _text;
        }

        public void init()
        {
        }

        public void destroy()
        {
        }

        public void close()
        {
            _uiManager.closeWindow(this, (object)null);
        }
    }
}
