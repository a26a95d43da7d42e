/*
 * Sets an Image's fillAmount from a float property of the source when that property changes. The
 * value is unboxed as float, so another numeric type fails the cast.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Engine.Bindings
{
    public class ImageFillAmountBinding : UIBinding<Image>
    {
        public string valuePropertyName;

        protected override bool needToUpdate(string field)
        {
            return valuePropertyName == field;
        }

        protected override void applyBinding()
        {
            var val = (float)BindingHelper.getData(_sourceObject, valuePropertyName);
            _component.fillAmount = val;
        }
    }
}
