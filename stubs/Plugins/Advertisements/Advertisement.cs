// Stand-in for Unity Ads (UnityEngine.Advertisements): always initialised and ready; Show reports
// Advertisement.NextResult (Finished unless a test sets Skipped or Failed) through the callback.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		/// <summary>Test-facing: the result every Show reports.</summary>
		public static ShowResult NextResult = ShowResult.Finished;

		public static bool IsReady(string placementId) { return true; }

		public static void Show(string placementId, ShowOptions options)
		{
			if (options != null && options.resultCallback != null)
			{
				options.resultCallback(NextResult);
			}
		}
	}
}
