/*
 * Kitchen customization under which decor is never hidden: needHideDecor returns false whatever
 * item, kitchen or decor object it gets.
 */
using Models;
using UnityEngine;
using utils;
using kitchenLib;
using itemsLib;

namespace Customization.restaurant
{
    public class TKitchenCustomizer : IKitchenCustomizer
    {
        public TKitchenCustomizer()
        {
        }

        public bool needHideDecor(MItem itemM, TItem item, int kitchenID, GameObject decorObject, int decorIndex)
        {
            return false;
        }

    }
}
