namespace Kitchen
{
	/// <summary>
	/// Whether another app is installed on the device. This runtime has no other apps, so the
	/// answer is always no and the caller opens the store.
	/// </summary>
	public static class RedirectUtils
	{
		public static bool IsAppInstalled(string bundleId, string iosScheme)
		{
			return false;
		}
	}
}
