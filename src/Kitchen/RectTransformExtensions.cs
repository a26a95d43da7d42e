namespace Kitchen
{
	using UnityEngine;

	public static class RectTransformExtensions
	{
		/// <summary>
		/// Scale 1 on every axis, as an item needs after it was put under a scaled parent.
		/// </summary>
		public static void SetDefaultScale(this RectTransform transform)
		{
			transform.localScale = Vector3.one;
		}
	}
}
