/*
 * Tags a hand object in the scene as the left hand or the right hand.
 */
using UnityEngine;

public class GirlHandMarker : MonoBehaviour
{
		public bool IsLeft;
}
