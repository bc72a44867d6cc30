using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class StoreValidationManager : MonoBehaviour{

	//Callback passed to the native methods to get the result of the validation
	private Action<string> m_callback = null;

	//Call validation
	public void ValidateApp(Action<string> callback) {
			
		//GameObject Name
		IntPtr unmanagedPointer = Marshal.StringToHGlobalAuto( this.name );

		//Callback returned by the native validation methods
		m_callback = callback;
		string result = null;

		try{

				AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

				// Gets the current activity
				AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

				// Gets the PackageManager instance from current activity
				AndroidJavaObject obj_PackageManager = obj_Activity.Call<AndroidJavaObject>("getPackageManager");
				result = obj_PackageManager.Call<string>("getInstallerPackageName", Application.identifier);

			}
			catch (Exception) {
				result = "fail";
			}

		callback(result);

	}
		
	//Callback invoked when Java returns the result
	private void validationResponse(String param) {

		Debug.Log ("messageFromIOS foo1 !!!!");
		Debug.Log ("CALLBACK OBJECT: !!!!   " + m_callback);
		Debug.Log ("CALLBACK PARAM: !!!!   " + param);
		//Invoke the C# callback passed as a parameter
		m_callback (param);
		//Clean the variable
		m_callback = null;
	}

}
