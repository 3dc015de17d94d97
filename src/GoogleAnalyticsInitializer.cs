/*
 * On start, configures the Android Google Analytics tracker and, on Android only, sets up
 * AppsFlyer tracking and then reports the app launch.
 */
using UnityEngine;

public class GoogleAnalyticsInitializer : MonoBehaviour {
	// Use this for initialization
	void Start () {
		SA_Singleton<AndroidGoogleAnalytics>.instance.StartTracking();
		SA_Singleton<AndroidGoogleAnalytics>.instance.SetTrackerID("UA-XXXXXXXX-X");
		SA_Singleton<AndroidGoogleAnalytics>.instance.SetLogLevel(GPLogLevel.VERBOSE);
		// With dry run off, hits are actually sent to Analytics rather than only logged locally.
		SA_Singleton<AndroidGoogleAnalytics>.instance.SetDryRun(false);
		SA_Singleton<AndroidGoogleAnalytics>.instance.EnableAdvertisingIdCollection(true);
		
		if(Application.platform == RuntimePlatform.Android){
			AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
			AppsFlyer.setAppID ("YOUR_APPSFLYER_APP_ID");
			AppsFlyer.setIsDebug (true);
			// Both registrations name a receiving GameObject and the callback method names, so
			// results arrive only if a scene object called AppsFlyerTrackerCallbacks defines those
			// methods.
			AppsFlyer.createValidateInAppListener ("AppsFlyerTrackerCallbacks", "onInAppBillingSuccess", "onInAppBillingFailure");
			AppsFlyer.loadConversionData ("AppsFlyerTrackerCallbacks","didReceiveConversionData","didReceiveConversionDataWithError");
			AppsFlyer.trackAppLaunch ();
		}
	}
}
