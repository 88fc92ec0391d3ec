// Stand-in for Unity's legacy UnityEngine.Analytics (Unity is not rebuilt): custom events are only logged.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok = 0 }

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName) => CustomEvent(customEventName, null);
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			string data = eventData == null ? "" : " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}";
			Debug.Log("Analytics.CustomEvent: " + customEventName + data);
			return AnalyticsResult.Ok;
		}
	}
}
