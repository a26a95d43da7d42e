/*
 * Unity component that only holds one GameObject reference, new_item.
 */
using UnityEngine;

public class ShopItemButton : MonoBehaviour
{
    public GameObject new_item;
}
