using UnityEngine;

namespace Engine.Bindings
{
    /// <summary>
    /// A child that CollectionBinding fills with one collection entry; owner is the binding's owner.
    /// </summary>
    public interface ICollectionItem
    {
        void init(object data, MonoBehaviour owner);
    }
}
