/*
 * Treats the device as a tester, and so as sandbox, when a configured account string occurs inside
 * the account text read once from a Java helper at construction. The receipt passed to isSnadbox
 * is not looked at; only the tester flag is returned.
 */
using System;
using Engine;
using Engine.Guid;
using Purchases;
using UnityEngine;

namespace Payments
{
	public class SandboxDetectorAndroid : SandboxDetector
	{
		readonly ILog _log;
		readonly String _deviceAccounts;
		
		bool _isTester;

		public SandboxDetectorAndroid(ILog log)
		{
			_log = log;
			var actClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject actObject = actClass.GetStatic<AndroidJavaObject>("currentActivity");
			var accessClass = new AndroidJavaClass ("com.ixtatia.utils.AccountsAccess");
			// Reaches the current Unity activity through JNI, so constructing this class needs an
			// Android runtime.
			_deviceAccounts = accessClass.CallStatic<String> ("getAccounts", actObject);
		}
		
		public bool isSnadbox (string receipt)
		{
			return _isTester;
		}

		public void setTesterAccount (string[] accounts)
		{
			_isTester = false;
			int length = accounts?.Length ?? 0;
			for (int i = 0; i < length; i++)
			{
				addTesterAccount(accounts[i]);
				if(_isTester)
					break;
			}
		}

		/// <summary>
		/// Only ever sets the flag; setTesterAccount is the one place it is cleared before checking
		/// a new list.
		/// </summary>
		public void addTesterAccount (string account)
		{
			if(_deviceAccounts.Contains(account))
			{
				_log.logFormat("TESTER DETECTED: {0}", account);
				_isTester = true;
			}
		}
	}
}
