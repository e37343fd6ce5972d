// Stand-ins for Unity Ads (UnityEngine.Advertisements) and Unity Analytics (UnityEngine.Analytics):
// an advert is ready while the network is on and watched to the end unless a test sets otherwise;
// events are logged.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool readyForTests = true;
		public static ShowResult resultForTests = ShowResult.Finished;

		static Advertisement() { Host.resetting += () => { readyForTests = true; resultForTests = ShowResult.Finished; }; }

		public static bool IsReady(string placementId) { return readyForTests && NPBinding.NetworkConnectivity.connected; }
		public static void Show(string placementId, ShowOptions options)
		{
			Debug.Log("Advert shown: " + placementId);
			options.resultCallback(resultForTests);
		}
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Debug.Log("Analytics " + customEventName + ": " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
			return AnalyticsResult.Ok;
		}
	}
}
