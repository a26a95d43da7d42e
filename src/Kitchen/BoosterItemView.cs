/*
 * Bindable view model for one booster slot. setData looks up the user's item by the node's id and
 * copies its count, then clears the selection. The count and isChecked setters raise OnChanged
 * with the field name, old value and new value only when the value actually changes. A press
 * toggles the selection when the user owns the booster, and otherwise opens a purchase that
 * selects it on completion. getSource exposes this object to bindings under "itemView".
 */
using System;
using System.Xml;

using buy;

using Engine;
using Engine.Bindings;
using Engine.Localization;

using itemsLib;

using Models;

using UnityEngine;

using Zenject;

using utils;

namespace Kitchen
{
    public class BoosterItemView : MonoBehaviour, ISourceProvider, IObservable
    {
        private MItem _itemDat;

        public XmlNode xmlData;

        [Inject] private ILog _log;
        [Inject] private IMUser _user;
        [Inject] private IUIManager _uiManager;
        [Inject] private ILocalization _localization;
        [Inject] private DiContainer _container;

        private string _itemImageKey;

        public Action<string, object, object> OnChanged { get; set; }

        public void setData(XmlNode model)
        {
            xmlData = model;
            int itemId = XmlDataAdapter.attrAsInt(xmlData, "id");
            _itemDat   = _user.items.find(itemId);
            _itemImageKey = XmlDataAdapter.attrAsString(xmlData, "pic");
            count = _itemDat.count;
            // The setters stay silent when the value is unchanged, so a fresh view given a count
            // of 0 and no selection raises no events.
            isChecked = false;
        }

        public string itemImageKey
        {
            get { return _itemImageKey; }
        }

        public const string field_count = "count";
        private int _count;
        public int count
        {
            get { return _count; }
            set
            {
                if (_count != value)
                {
                    int old = _count;
                    _count = value;
                    WindowModelHelper.safeCall(OnChanged, field_count, old, _count);
                }
            }
        }

        public const string field_isChecked = "isChecked";
        private bool _isChecked;
        public bool isChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    bool old = _isChecked;
                    _isChecked = value;
                    WindowModelHelper.safeCall(OnChanged, field_isChecked, old, _isChecked);
                }
            }
        }

        public void itemPressed()
        {
            if (count > 0)
            {
                isChecked = !isChecked;
                // The selection is copied onto the item, and manuallyUnchecked reads it back from
                // there.
                _itemDat.check = isChecked;
            }
            else
            {
                ItemData boosterData = new ItemData("premium", _itemDat, _localization);

                Buy buy = _container.Resolve<Buy>();
                buy.item(boosterData,
                    () =>
                    {
                        // After the purchase the count is re-read from the item and the booster is
                        // selected.
                        count = _itemDat.count;
                        isChecked = true;
                    }, null, false, true );
            }
        }

        /// <summary>
        /// Bindings ask for "itemView" to get this object. Any other name yields null.
        /// </summary>
        public object getSource(string name)
        {
            if (name == "itemView") return this;
            return null;
        }

        public bool manuallyUnchecked
        {
            // This returns the item's check flag as it is, so it is true while the booster is
            // selected.
            get { return _itemDat.check; }
        }
    }
}
