/*
 * Keeps one recipe entry for a list. The XML overload stores the node, resolves its icon key and
 * works out whether to flag it as new, while the other overload only attaches an MItem. A press
 * passes the view itself to OnClick, and getSource exposes it under "itemView".
 */
namespace Kitchen {
    using app;
    using utils;
    using System.Xml;
    using System;

    using UnityEngine;
    using UnityEngine.UI;
    using Engine.Bindings;
    using Models;
    using TKitchen = kitchenLib.TKitchen;
    using TKitchenCuttingView = kitchenLib.uiLib.TKitchenCuttingView;
    using kitchenLib.uiLib;
    using Zenject;

    public class RecipeItemView : MonoBehaviour, ISourceProvider {
        public Action<RecipeItemView> OnClick;

        public Image recipeItemImage;
        public Image newIconImage;
        
        private string _itemImageKey;
        private bool _isNew;

        [Inject]
        private ILibrary _library;

        public string itemImageKey {
            get { return _itemImageKey; }
        }

        public bool isNew {
            get { return _isNew; }
        }

        private Models.MItem _model;
        public Models.MItem model {
            get { return _model; }
        }

        public XmlNode xmlData;

        public void setData(Models.MItem model) {
            _model = model;
        }

        public void setData(XmlNode model) {
            xmlData = model;

            _itemImageKey = XmlDataAdapter.attrAsString(xmlData, "icon");
            // An empty or missing "icon" falls back to "pic".
            if (string.IsNullOrEmpty(_itemImageKey)) {
                _itemImageKey = XmlDataAdapter.attrAsString(xmlData, "pic");
            }


            var itemId = XmlDataAdapter.attrAsString(xmlData, "id");
            // The entry is new only when it opens at exactly the user's level and its id isn't in
            // trainingComplete: openAt 5 at level 5 is new, but at level 6 it isn't.
            _isNew = XmlDataAdapter.attrAsInt(xmlData, "openAt") == Game.instance.user.level &&
                     !TKitchen.trainingComplete.Contains(itemId);
        }

        public void itemPressed() {
            if (OnClick != null) {
                OnClick(this);
            }
        }

        public object getSource(string name) {
            return name == "itemView" ? this : null;
        }
    }
}
