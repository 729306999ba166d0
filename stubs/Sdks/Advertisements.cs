// Stand-in for the ads SDK (UnityEngine.Advertisements): initializes at once, shows nothing.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static bool isInitialized { get; private set; }

		public static void Initialize(string appId, bool testMode)
		{
			Advertisement.isInitialized = true;
			Debug.Log(string.Concat("[Advertisement] Initialize ", appId, " testMode=", testMode.ToString()));
		}
	}
}
