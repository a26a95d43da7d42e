/*
 * Marks the device as a tester, and so as sandbox, when the advertising identifier matches a
 * configured account. The identifier arrives asynchronously, so setTesterAccount clears the flag
 * at once and only a later callback can set it. A fetch error or disabled tracking leaves the flag
 * unchanged.
 */
using Engine;
using Engine.Guid;
using Purchases;
using UnityEngine;

namespace Payments
{
	public class SandboxDetectorIDFABased : SandboxDetector
	{
		readonly ILog _log;
		readonly IAdvertisingIdentifierProvider _advertisingIdentifierProvider;

		bool _isTester;

		public SandboxDetectorIDFABased (ILog log, IAdvertisingIdentifierProvider advertisingIdentifierProvider)
		{
			_log = log;
			_advertisingIdentifierProvider = advertisingIdentifierProvider;
		}

		public bool isSnadbox (string receipt)
		{
			return _isTester;
		}

		public void setTesterAccount (string[] accounts)
		{
			_isTester = false;
			int count = accounts?.Length ?? 0;
			_advertisingIdentifierProvider.getGuidAsync((advertisingId, trackingEnabled, error) =>
			{
				if(!string.IsNullOrEmpty(error))
					return;
					
				if(trackingEnabled)
				{
					// Stops at the first exact, case-sensitive match between the advertising id
					// and a configured account.
					for(int i = 0; i < count; i++)
					{
						if(advertisingId == accounts[i])
						{
							_log.logFormat("TESTER DETECTED: {0}", accounts[i]);
							_isTester = true;
							break;
						}
					}
				}
			});
		}

		public void addTesterAccount (string account)
		{
			_advertisingIdentifierProvider.getGuidAsync((advertisingId, trackingEnabled, error) =>
			{
				if(!string.IsNullOrEmpty(error))
					return;
					
				if(trackingEnabled)
				{
					if(advertisingId == account)
					{
						_log.logFormat("TESTER DETECTED: {0}", account);
						_isTester = true;
					}
				}
			});
		}
	}
}
