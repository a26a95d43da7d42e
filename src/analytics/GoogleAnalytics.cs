/*
 * Declares sendGa taking category, action, label and value, with an empty body.
 */
using UnityEngine;

namespace analytics {
    public static class GoogleAnalytics
    {
		public static void sendGa(string category, string action, string label, int value)
        {
        }
    }
}
