/*
 * Binds a Button's interactable flag to a bool property of the source. The binding is reapplied
 * only when that property's name is reported as changed.
 */
using UnityEngine.UI;

namespace Engine.Bindings
{
    public class ButtonInteractableBinding : UIBinding<Button>
    {
        public string valuePropertyName;

        protected override bool needToUpdate(string field)
        {
            return valuePropertyName == field;
        }

        protected override void applyBinding()
        {
            var val = (bool)BindingHelper.getData(_sourceObject, valuePropertyName);
            _component.interactable = val;
        }
    }
}
