// Stand-in of the Unity Ads service: no ads are fetched here; Show only logs.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		private static string gameId;

		public static bool isSupported
		{
			get { return true; }
		}

		public static void Initialize(string id, bool testMode)
		{
			gameId = id;
		}

		/// <summary>
		/// Ready once initialized with a non-empty game id.
		/// </summary>
		public static bool IsReady()
		{
			return !string.IsNullOrEmpty(gameId);
		}

		public static void Show()
		{
			Debug.Log("[ads] showing an ad for game id " + gameId);
		}
	}
}
