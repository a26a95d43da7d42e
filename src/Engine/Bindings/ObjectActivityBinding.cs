/*
 * Shows or hides this game object from a bool or int property of the source, optionally inverted.
 */
using UnityEngine;

namespace Engine.Bindings
{
    public class ObjectActivityBinding : UIBinding<Transform>
    {
        public string valuePropertyName;
        public bool inverseValue;

        protected override bool needToUpdate(string field)
        {
            return valuePropertyName == field;
        }

        protected override void applyBinding()
        {
            var val = BindingHelper.getData(_sourceObject, valuePropertyName);

            // Non-zero ints count as true. Any other type logs an error and counts as false, which
            // inverseValue then turns into visible.
            var isVisible = false;
            if (val is bool)
            {
                isVisible = (bool)val;
            }
            else if (val is int)
            {
                isVisible = (int)val != 0;
            }
            else
            {
                _log.logErrorFormat("wrong property type: objType={0}, property={1}, expected bool or int", _sourceObject.GetType().FullName, valuePropertyName);
            }

            if (inverseValue) isVisible = !isVisible;

            // SetActive is called only when the active state actually differs.
            if (_component != null && _component.gameObject.activeSelf != isVisible)
            {
                _component.gameObject.SetActive(isVisible);
            }
        }
    }
}
