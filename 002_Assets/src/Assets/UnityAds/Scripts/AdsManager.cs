using UnityEngine;
using UnityEngine.Advertisements;

public class AdsManager : Singleton<AdsManager> 
{
	/// <summary>
	/// Game id in UnityAds
	/// </summary>
	private const string UnityAdsGameId = "UNITY_ADS_GAME_ID";

	/// <summary>
	/// Called on instance creation. Initializes <b>UnityAds</b>.
	/// </summary>
	protected override void InitSingleton()
	{
		// Initialize the Ads service:
		if (Advertisement.isSupported) 
		{
			// The second argument turns on test mode in debug builds.
			Advertisement.Initialize(UnityAdsGameId, Debug.isDebugBuild);

			if (Debug.isDebugBuild)
				Debug.Log("UnityAds initialized");
		}
		else
		{
			if (Debug.isDebugBuild)
				Debug.Log("UnityAds platform not supported");
		}
	}

	/// <summary>
	/// Shows ads from UnityAds
	/// </summary>
	/// <param name="resultCallback"></param>
	public static void ShowAd(System.Action<ShowResult> resultCallback)
	{
		var options = new ShowOptions();
		options.resultCallback = resultCallback;
		// A null placement id uses the default placement. The callback receives the ShowResult.
		Advertisement.Show(null, options);
	}
}
