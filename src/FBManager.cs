/*
 * Starts Firebase: Initialize turns on analytics through the FBAnalytics beside it and then starts
 * messaging through the FBMessaging beside it, which invokes OnFirebaseInitializationCmplete once
 * it is done. Awake sets the static Instance.
 */
using UnityEngine;
using System;

public class FBManager : MonoBehaviour
{
	public static FBManager Instance;

	public Action<bool> OnFirebaseInitializationCmplete;

	void Awake()
	{
		Instance = this;
	}

	public void Initialize()
	{
		Debug.Log ("### FIREBASE: Start initialization...");
		GetComponent<FBAnalytics> ().Initialize ();
		GetComponent<FBMessaging> ().Initialize ();
	}
}
