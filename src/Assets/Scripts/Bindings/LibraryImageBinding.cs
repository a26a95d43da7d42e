/*
 * Shows a sprite on an Image, taking the library item name from a string property of the bound
 * source object.
 */
using UnityEngine.UI;
using Engine.Bindings;
using app;
using kitchenLib.uiLib;
using Zenject;
using UnityEngine;

namespace Assets.Scripts.Bindings {
    public class LibraryImageBinding : UIBinding<Image> {
        public string valuePropertyName = null;
        [Inject]
        private ILibrary _library;

        /// <summary>
        /// Answers true only for the field named by valuePropertyName, so changes to other fields
        /// of the source are not relevant to this binding.
        /// </summary>
        protected override bool needToUpdate(string field) {
            return (valuePropertyName == field);
        }

        protected override void applyBinding() {
            var value = BindingHelper.getData(_sourceObject, valuePropertyName);
            string path = (string)value;

            _component.sprite = ItemIcon.getIcon(_library.createObject<Sprite>(path));
        }
    }
}
