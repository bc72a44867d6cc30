/*
 * Sets up install-source tracking and records the attribution media source. Awake renames the game
 * object and sets the static Instance. Initialize reads the app IDs from LoadGameData, configures
 * the SDK, and asks it to deliver conversion data to didReceiveConversionData or
 * didReceiveConversionDataWithError on that object by name. Either callback then invokes
 * OnAppsflyerComplete with whatever media source is stored, which may still be null.
 */
using UnityEngine;
using System;
public class Appsflyer : MonoBehaviour {
	
	public static Appsflyer Instance;

	public string AppsFlyerKey;
	public Action<string> OnAppsflyerComplete;

	string appIDiOS;
	string appIDAndroid;

	string _mediaSource;
	public string MediaSource
	{
		get{ return _mediaSource; }
	}

	#region INITIALIZE
	public void Initialize () 
	{
		Debug.Log ("### APPSFLYER: Start initialization...");

		appIDiOS = LoadGameData.Instance.iOSAppID;
		appIDAndroid = LoadGameData.Instance.AndroidAppID;
		
		AppsFlyer.setAppsFlyerKey (AppsFlyerKey);
		AppsFlyer.init (appIDAndroid);

		AppsFlyer.setAppID (appIDAndroid);


		try {
			MonoBehaviour.print ("#### APPSFLYER: try");
			AppsFlyer.loadConversionData ("AppsFlyerTrackerCallbacks", "didReceiveConversionData", "didReceiveConversionDataWithError");
			AppsFlyer.setCustomerUserID (DHUtilities.GetDeviceUniqueID());
		} catch (Exception e) {
			Debug.Log ("#### APPSFLYER: catch - " + e);
		}
	}
	#endregion

	#region CONVERSION CALLBACK
	public void didReceiveConversionData(string conversionData)
	{
		Debug.Log ("### APPSFLYER: conversion data callback received...");

		try 
		{
			ConversionData conData = JsonUtility.FromJson<ConversionData>(conversionData);
			Debug.Log ("### APPSFLYER: callback data - " + conversionData);
			Debug.Log ("### APPSFLYER: media source - " + conData.media_source);

			// Only a non-empty media_source replaces the stored value. Any exception while parsing
			// is logged, and the completion callback below still runs.
			if (conData.media_source.Length > 0)
			{
				_mediaSource = conData.media_source;
			}
		}
		catch (Exception e) {
			Debug.Log ("### APPSFLYER - conversion data error: " + e);
		}

		if (OnAppsflyerComplete != null)
		{
			OnAppsflyerComplete.Invoke (_mediaSource);
		}
	}

	public void didReceiveConversionDataWithError(string conversionDataError)
	{
		Debug.Log ("### APPSFLYER: conversion data callback error: " + conversionDataError);

		if (OnAppsflyerComplete != null)
		{
			OnAppsflyerComplete.Invoke (_mediaSource);
		}
	}
	#endregion

	#region MONOBEHAVIOUR
	void Awake()
	{
		// The name must match the object name passed to loadConversionData, so that the SDK's
		// callback messages reach this component.
		base.name = "AppsFlyerTrackerCallbacks";
		Instance = this;
	}
	#endregion

	public struct ConversionData
	{
		public string media_source;
	}
}
