/*
 * Two-way binding between an InputField and one source property. The property's ToString fills the
 * text, and each edit is written back through BindingHelper.setData as an int or a string,
 * depending on saveAs.
 */
using UnityEngine.UI;

namespace Engine.Bindings
{
    public class InputFieldBinding : UIBinding<InputField>
    {
        public string valuePropertyName;
        public SaveValueType saveAs;

        protected override bool needToUpdate(string field)
        {
            return valuePropertyName == field;
        }

        protected override void applyBinding()
        {
            _component.text = BindingHelper.getData(_sourceObject, valuePropertyName).ToString();
        }

        protected override void initialized()
        {
            base.initialized();
            _component.onValueChanged.AddListener(onTextChanged);
        }

        private void onTextChanged(string text)
        {
            object savingValue = null;
            switch (saveAs)
            {
                case SaveValueType.asInt:
                    int num;
                    // Text that does not parse as an int, such as an empty field, is saved as 0. A
                    // saveAs value with no case writes null.
                    savingValue = int.TryParse(text, out num) ? num : savingValue = 0;
                    break;
                case SaveValueType.asString:
                    savingValue = text;
                    break;
            }
            BindingHelper.setData(_sourceObject, valuePropertyName, savingValue);
        }
    }
}
