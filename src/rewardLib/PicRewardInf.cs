/*
 * Unity component that calls onCompleted 1.5 seconds after it starts, so onCompleted must be
 * assigned before then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

namespace rewardLib
{
	public class PicRewardInf:MonoBehaviour
	{
		public Text money;
		public Text tips;
		public Text premium;
			
		public Action onCompleted;
		
		IEnumerator Start()
		{
			yield return new WaitForSeconds(1.5f);
			onCompleted();
		}
	}
}
