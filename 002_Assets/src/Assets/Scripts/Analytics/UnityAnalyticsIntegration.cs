#region Using
using UnityEngine;
#endregion

namespace Assets.Scripts.Analytics
{
	/// <summary>
	/// Used to initialize Unity Cloud analytics features.
	/// </summary>
	public class UnityAnalyticsIntegration : MonoBehaviour
	{
		// Use this for initialization
		void Start ()
		{
			// The user id is set after the SDK starts, and the device identifier ties every
			// session from one device to the same user.
			UnityEngine.Cloud.Analytics.UnityAnalytics.StartSDK("UNITY_ANALYTICS_PROJECT_ID");

			UnityEngine.Cloud.Analytics.UnityAnalytics.SetUserId(SystemInfo.deviceUniqueIdentifier);
		}
	}
}
