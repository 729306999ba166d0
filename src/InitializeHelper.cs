/*
 * On the first Start in a run, schedules Facebook SDK activation and Unity Ads initialization for
 * one second later; the static isInited flag stops later instances from scheduling them again.
 */
using Facebook.Unity;
using UnityEngine.Advertisements;

public class InitializeHelper : GameViewBehaviour
{
	private const string UnityAdsID = "YOUR_UNITY_ADS_GAME_ID";

	private static bool isInited;

	public InitializeHelper()
	{
	}

	static InitializeHelper()
	{
	}

	private void Start()
	{
		if (!isInited)
		{
			isInited = true;
			base.DelayThenDo(1f, () => {
				if (FB.IsInitialized)
				{
					FB.ActivateApp();
					return;
				}
				FB.Init(() => {
					FB.ActivateApp();
				}, null, null);
			});
			base.DelayThenDo(1f, () => {
				if (!Advertisement.isInitialized)
				{
					Advertisement.Initialize(UnityAdsID, false);
				}
			});
		}
	}
}
