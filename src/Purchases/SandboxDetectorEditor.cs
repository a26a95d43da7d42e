/*
 * Reports every receipt as sandbox and ignores tester account settings.
 */
using Engine;
using Engine.Guid;
using UnityEngine;

namespace Purchases
{
	public class SandboxDetectorEditor : SandboxDetector
	{
		public bool isSnadbox (string receipt)
		{
			return true;
		}

		public void setTesterAccount (string[] accounts)
		{
		}

		public void addTesterAccount (string account)
		{
		}
	}
}
