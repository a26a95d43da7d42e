/*
 * Declares one predicate that decides from an item model, item, kitchen id, decor object and decor
 * index whether to hide that decor.
 */
namespace kitchenLib
{
    using itemsLib;
    using Models;
    using UnityEngine;

    public interface IKitchenCustomizer
    {
        bool needHideDecor(MItem itemM, TItem item, int kitchenID, GameObject decorObject, int decorIndex);
    }
}
