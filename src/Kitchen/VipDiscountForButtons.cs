/*
 * Exposes an inspector-assigned Text for a button's old price.
 */
using UnityEngine;
using UnityEngine.UI;
using utils;
using app;

namespace Kitchen
{
	public class VipDiscountForButtons : MonoBehaviour
	{	
		[SerializeField]
		public Text OldPriceText;
	}
}
