/*
 * Starts playback on the ray's Animator when the ray is gone.
 */
using UnityEngine;
using Zenject;
namespace kitchenLib {

	public class AlienRayView : MonoBehaviour
	{
		public Animator Anim;

		public void AlienRayGone()
		{
			Anim.StartPlayback();
		}
	}

}
