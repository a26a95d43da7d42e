/*
 * Decides whether an iOS receipt is a sandbox receipt by base64-decoding it and searching the
 * first 1024 bytes for the byte sequence held in _sandbox. Tester account methods do nothing here;
 * any decoding or search exception is logged and treated as not sandbox.
 */
using System;
using Engine;
using Engine.Guid;
using UnityEngine;

namespace Purchases
{
	public class SandboxDetectorIOS : SandboxDetector
	{
		readonly ILog _log;
		readonly byte[] _sandbox = { (byte)'S', (byte)'a', (byte)'n', (byte)'d', (byte)'b', (byte)'o', (byte)'x' };

		public SandboxDetectorIOS (ILog log)
		{
			_log = log;
		}

		public bool isSnadbox (string receipt)
		{
			try
			{
				byte[] data = Convert.FromBase64String(receipt);
				int iterator = data.Length;
				// Data shorter than the marker cannot contain it, so the search is skipped.
				if (iterator < _sandbox.Length)
					return false;

				if (iterator > 1024)
					iterator = 1024;

				for (int run = 0; run < iterator; ++run)
				{
					if (isMatch(data, run))
					{
						return true;
					}
				}

				return false;
			}
			catch (Exception ex)
			{
				_log.logException(ex);
				return false;
			}
		}

		public void setTesterAccount (string[] accounts)
		{
		}

		public void addTesterAccount (string account)
		{
		}

		bool isMatch (byte[] data, int offset)
		{
			int iterator = _sandbox.Length;
			for (int run = 0; run < iterator; ++run)
			{
				if (data[offset + run] != _sandbox[run])
					return false;
			}
			return true;
		}
	}
}
