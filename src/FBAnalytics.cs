/*
 * Wraps Firebase Analytics: Initialize turns on analytics collection, and LogNewEvent logs the
 * given event name with no parameters.
 */
using UnityEngine;

public class FBAnalytics : MonoBehaviour
{
    public void Initialize()
    {
        Debug.Log("### FIREBASE ANALYTICS: Start initialization...");
        Firebase.Analytics.FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
    }

	public void LogNewEvent(string eventName)
	{
		Debug.Log ("### FIREBASE ANALYTICS: Event logged: " + eventName);
		Firebase.Analytics.FirebaseAnalytics.LogEvent (eventName);
	}
}
