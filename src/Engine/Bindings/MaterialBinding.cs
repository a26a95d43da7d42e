/*
 * Chooses one of the configured materials for an Image, using a source property as the index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Engine.Bindings
{
    public class MaterialBinding : UIBinding<Image>
    {
        public string valuePropertyName;
        public Material[] materials;

        protected override bool needToUpdate(string field)
        {
            return valuePropertyName == field;
        }

        protected override void applyBinding()
        {
            var val = BindingHelper.getData(_sourceObject, valuePropertyName);

            // An int is used directly, a bool maps false to 0 and true to 1, and any other type
            // gives 0. An index past the end logs an error and leaves the material unchanged.
            var index = val is int ? (int)val : val is bool ? ((bool)val) ? 1 : 0 : 0;
            if (index < materials.Length)
            {
                _component.material = materials[index];
            }
            else
            {
                _log.logErrorFormat("wrong material index in binding: index={0}, object={1}", index, Utils.createFullNameOfObject(this));
            }
        }
    }
}
