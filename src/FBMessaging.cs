/*
 * Starts push messaging and signals FBManager when it is done. Initialize subscribes to the
 * configured topic and schedules a one-second fallback that reports false. A registration token
 * that arrives first cancels that fallback and reports true.
 */
using UnityEngine;
using Firebase.Messaging;

public class FBMessaging : MonoBehaviour
{
	public string	topic;
	public void	Initialize()
	{
		Debug.Log("### FIREBASE MESSAGING: Start initialization...");	
		FirebaseMessaging.TokenReceived += OnTokenReceived;
		FirebaseMessaging.Subscribe (topic);
		Invoke ("TriggerInitializationComplete", 1.0f);
	}

	public void TriggerInitializationComplete()
	{
		if (FBManager.Instance.OnFirebaseInitializationCmplete != null) 
		{
			FBManager.Instance.OnFirebaseInitializationCmplete.Invoke (false);
		}
	}

	private void OnTokenReceived(object sender, TokenReceivedEventArgs token) 
	{
		// Cancelling here stops the timed fallback from also firing when the token arrives within
		// the second.
		CancelInvoke ("TriggerInitializationComplete");

		Debug.Log ("### FIREBASE MESSAGING: Received Registration Token: " + token.Token);
		if (FBManager.Instance.OnFirebaseInitializationCmplete != null) 
		{
			if (token != null) 
			{
				FBManager.Instance.OnFirebaseInitializationCmplete.Invoke (true);
			}
			else
			{
				FBManager.Instance.OnFirebaseInitializationCmplete.Invoke (false);
			}
		}
	}
}
