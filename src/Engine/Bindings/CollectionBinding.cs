/*
 * Mirrors an array or IList property of the source as children of this transform, one per element,
 * named item_0, item_1 and so on. ensureCapacity keeps children that already hold a slot and
 * renames spare children into missing slots. When none is spare, it clones the first child as a
 * template, through the injected Zenject container when present. It then deactivates every child
 * without a slot. fill passes each element and the owner to the ICollectionItem on the matching
 * child. The transform needs at least one child to act as the template.
 */
using UnityEngine;
using System;
using System.Collections;
using Zenject;

namespace Engine.Bindings
{

    public class CollectionBinding : UIBinding<Transform>
    {
        public string valuePropertyName;
        public MonoBehaviour owner;

        [Inject]
        private DiContainer _container;

        protected override bool needToUpdate(string field)
        {
            return valuePropertyName == field;
        }

        protected override void applyBinding()
        {
            var val = BindingHelper.getData(_sourceObject, valuePropertyName);

            int count = 0;
            IEnumerable collection = null;

            // Arrays are checked before IList. Any other type, including null, logs an error and
            // leaves the children as they were.
            var arrayData = val as Array;
            if (arrayData != null)
            {
                count = arrayData.Length;
                collection = arrayData;
            }
            else
            {
                var listData = val as IList;
                if (listData != null)
                {
                    count = listData.Count;
                    collection = listData;
                }
            }

            if (collection != null)
            {
                ensureCapacity(count);
                fill(collection);
            }
            else
            {
                _log.logErrorFormat("wrong property type: objectType={0}, property={1}", _sourceObject.GetType().FullName, valuePropertyName);
            }
        }

        private void ensureCapacity(int count)
        {
            //collect ready items
            var readyItems = new Transform[count];

            // Transform.Find searches direct children by name, so slot i is whichever child is
            // named item_i.
            for (int i = 0; i < count; i++)
            {
                readyItems[i] = _component.Find("item_" + i);
            }

            //make missing items
            for (int i = 0; i < count; i++)
            {
                if (readyItems[i] == null)
                {
                    var name = "item_" + i;

                    //find unused to fill
                    var obj = findUnusedItem(readyItems);
                    if (obj != null)
                    {
                        obj.gameObject.name = name;
                    }
                    else //or create new
                    {
                        var prefab = _component.GetChild(0).gameObject;

                        // Creating the clone through the DiContainer lets Zenject inject into it.
                        // SetParent with false keeps its local layout values instead of its world
                        // position.
                        var itemObj = _container != null ? _container.InstantiatePrefab(prefab) : Instantiate(prefab);
                        itemObj.name = name;

                        itemObj.transform.SetParent(_component, false);
                        obj = itemObj.transform;
                    }

                    readyItems[i] = obj;
                }
            }

            //deactive unused items
            for (int i = 0; i < _component.childCount; i++)
            {
                var item = _component.GetChild(i);

                // Unused children are deactivated, not destroyed, so a later longer list can reuse
                // them.
                item.gameObject.SetActive(Array.IndexOf(readyItems, item) >= 0);
            }
        }

        private void fill(IEnumerable content)
        {
            int i = 0;
            foreach (var data in content)
            {
                // Relies on ensureCapacity having named a child for every index and on each item
                // carrying an ICollectionItem component.
                var item = _component.Find("item_" + i).GetComponent<ICollectionItem>();
                item.init(data, owner);
                ++i;
            }
        }

        private Transform findUnusedItem(Transform[] readyItems)
        {
            for (int i = 0; i < _component.childCount; i++)
            {
                var item = _component.GetChild(i);
                if (Array.IndexOf(readyItems, item) < 0)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
