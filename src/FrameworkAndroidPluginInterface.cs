/*
 * Wraps a native Android Java class for runtime permission checks and requests. Each permission
 * name is built as "android.permission." plus the enum name, so CAMERA becomes
 * android.permission.CAMERA. RequestPermission creates one hidden callback GameObject, stores the
 * callback and calls the Java side. The result arrives later in PermissionRequestResult as a
 * numeric string. Only one callback is held, so a second request replaces the first.
 */
using System;
using UnityEngine;

public class FrameworkAndroidPluginInterface : MonoBehaviour
{
	public const string PackageClassName = "com.software.zalmera.frameworkandroidplugin.PermissionHandling";
	private static FrameworkAndroidPluginInterface callbackObject;

	public enum AndroidPermission {
		ACCESS_COARSE_LOCATION,
		ACCESS_FINE_LOCATION,
		ADD_VOICEMAIL,
		BODY_SENSORS,
		CALL_PHONE,
		CAMERA,
		GET_ACCOUNTS,
		PROCESS_OUTGOING_CALLS,
		READ_CALENDAR,
		READ_CALL_LOG,
		READ_CONTACTS,
		READ_EXTERNAL_STORAGE,
		READ_PHONE_STATE,
		READ_SMS,
		RECEIVE_MMS,
		RECEIVE_SMS,
		RECEIVE_WAP_PUSH,
		RECORD_AUDIO,
		SEND_SMS,
		USE_SIP,
		WRITE_CALENDAR,
		WRITE_CALL_LOG,
		WRITE_CONTACTS,
		WRITE_EXTERNAL_STORAGE
	}

	public enum PermissionResult
	{
		/// <summary>
		/// These values start at 1 so they line up with the integer strings parsed in
		/// PermissionRequestResult.
		/// </summary>
		Allow = 1,
		NotAllow = 2,
		Blocked = 3
	}

	public static void RequestPermission(AndroidPermission permission, Action<PermissionResult> result)
	{
		// Unity's null check is also true for a destroyed object, so the callback holder is
		// recreated if it was destroyed and otherwise reused.
		if (callbackObject == null) {
			var go = new GameObject ("FrameworkAndroidPluginInterfaceObject");
			callbackObject = go.AddComponent<FrameworkAndroidPluginInterface> ();
		}
		callbackObject.SetCallback (result);
		using (var pluginInterface = new AndroidJavaClass (PackageClassName)) {
			pluginInterface.CallStatic ("requestPermission", new object[]{"android.permission." + permission});
		}
	}

	public static bool IsBlocked(AndroidPermission permission)
	{
		using (var pluginInterface = new AndroidJavaClass (PackageClassName)) {
			return pluginInterface.CallStatic<bool>("isBlocked", new object[]{"android.permission." + permission});
		}
	}

	public static bool IsPermitted(AndroidPermission permission)
	{
		using (var pluginInterface = new AndroidJavaClass (PackageClassName)) {
			return pluginInterface.CallStatic<bool>("hasPermission", new object[]{"android.permission." + permission});
		}
	}
		

	private Action<PermissionResult> callback;

	public void SetCallback(Action<PermissionResult> callback){
		this.callback = callback;
	}

	/// <summary>
	/// Parses the string into a PermissionResult, for example "1" becomes Allow; Int32.Parse throws
	/// on non-numeric text, and nothing happens when no callback is set.
	/// </summary>
	private void PermissionRequestResult(string result){
		if (callback != null) {
			callback.Invoke ((PermissionResult)Int32.Parse(result));
		}
	}
}
