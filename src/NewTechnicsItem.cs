/*
 * Item list row for NewTechnics: init casts its data to an XML node and its owner to
 * NewTechnicsView, then loads the icon named by pic through the view's library.
 */
using Kitchen;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using utils;

public class NewTechnicsItem : MonoBehaviour, Engine.Bindings.ICollectionItem
{
    public Image itemImage;

    public void init(object data, MonoBehaviour owner)
    {
        XmlNode curItem = (XmlNode)data;
        NewTechnicsView view = (NewTechnicsView)owner;
        itemImage.sprite = kitchenLib.uiLib.ItemIcon.getIcon(view.library.createObject<Sprite>(XmlDataAdapter.attrAsString(curItem, "pic")));
    }
}
