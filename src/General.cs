/*
 * Maps the static SelectedStore onto store-specific values: fixed strings, fields of a games_id or
 * cross_marketing record, or device data from SystemInfo. Every selector is a switch on
 * SelectedStore, so it must be set before any lookup; until then it holds the enum default,
 * AppStore. An integer cast to Store that matches no member falls to a default branch, which logs
 * and returns a fallback. No state is kept besides SelectedStore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class General  {

	public enum Store{AppStore,PlayStore,AmazonPaid,AmazonUnderground};
	/// <summary>
	/// Static, so one value applies to the whole process, and changing it at runtime changes the
	/// result of every later lookup.
	/// </summary>
	public static Store SelectedStore {get;set;}

	public General () {
	}

	public static bool IsLowEndDevice () {
		// systemMemorySize is given in megabytes, so a device with 512 MB counts as low end and
		// one with 1024 MB does not.
		if (SystemInfo.systemMemorySize < 550) {
			Debug.Log ("##### This is a low end device!!!");
			return true;
		}
		return false;
	}
	/// <summary>
	/// Returns a suffix for the selected store, such as "_android" for PlayStore. Both AppStore and
	/// the default branch return empty, so an empty result alone does not show which case was
	/// taken.
	/// </summary>
	public static string GetPlatform () {
		switch (SelectedStore) {
		case Store.AppStore:
			return string.Empty;
		case Store.PlayStore:
			return "_android";
		case Store.AmazonPaid:
			return "_amazon_paid";
		case Store.AmazonUnderground:
			return "_amazon";
		default:
			Debug.Log ("### SelectedStore is incorrect!!");
			return string.Empty;
		}
	}
	public static bool IsAmazon () {
		if (SelectedStore == Store.AmazonPaid || SelectedStore == Store.AmazonUnderground) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Returns a fixed string for each store; nothing is read from games_id or any other source.
	/// </summary>
	public static string GetPriority () {
		switch (SelectedStore) {
		case Store.AppStore:
			return "iOS_banner_priority";
		case Store.PlayStore:
			return "android_banner_priority";
		case Store.AmazonPaid:
			return "amazon_banner_priority_paid";
		case Store.AmazonUnderground:
			return "amazon_banner_priority";
		default:
			Debug.Log ("### SelectedStore is incorrect!!");
			return string.Empty;
		}
	}
	/// <summary>
	/// The default branch returns null, so callers must check the result before iterating it.
	/// </summary>
	public static IList<string> GetInterstitialList (games_id g) {
		switch (SelectedStore) {
		case Store.AppStore:
			return g.Interstitials_iOS;
		case Store.PlayStore:
			return g.Interstitials_android;
		case Store.AmazonPaid:
			return g.Interstitials_amazon_paid;
		case Store.AmazonUnderground:
			return g.Interstitials_amazon;
		default:
			Debug.Log ("### SelectedStore is incorrect!!");
			return null;
		}
	}
	/// <summary>
	/// An invalid store yields -1, here and in GetUpdateType.
	/// </summary>
	public static float GetVersionUpdate (games_id g) {
		switch (SelectedStore) {
		case Store.AppStore:
			return g.version_update;
		case Store.PlayStore:
			return g.version_update_android;
		case Store.AmazonPaid:
			return g.version_update_amazon_paid;
		case Store.AmazonUnderground:
			return g.version_update_amazon;
		default:
			Debug.Log ("### SelectedStore is incorrect!!");
			return -1f;
		}
	}
	public static int GetUpdateType (games_id g) {
		switch (SelectedStore) {
		case Store.AppStore:
			return g.update_type;
		case Store.PlayStore:
			return g.update_type_android;
		case Store.AmazonPaid:
			return g.update_type_amazon_paid;
		case Store.AmazonUnderground:
			return g.update_type_amazon;
		default:
			Debug.Log ("### SelectedStore is incorrect!!");
			return -1;
		}
	}
	/// <summary>
	/// Both Amazon builds read the same date_update_amazon field. An invalid store returns
	/// DateTime.Today, which looks the same as a stored date.
	/// </summary>
	public static DateTime GetDateUpdate (cross_marketing cm) {
		switch (SelectedStore) {
		case Store.AppStore:
			return cm.date_update_ios;
		case Store.PlayStore:
			return cm.date_update_android;
		case Store.AmazonPaid:
			return cm.date_update_amazon;
		case Store.AmazonUnderground:
			return cm.date_update_amazon;
		default:
			Debug.Log ("### SelectedStore is incorrect!!");
			return DateTime.Today;
		}
	}
	/// <summary>
	/// AppStore and PlayStore share game_bundle, while each Amazon build has its own bundle field.
	/// </summary>
	public static string GetBundle (games_id g) {
		switch (SelectedStore) {
		case Store.AppStore:
			return g.game_bundle;
		case Store.PlayStore:
			return g.game_bundle;
		case Store.AmazonPaid:
			return g.amazon_bundle_paid;
		case Store.AmazonUnderground:
			return g.amazon_bundle;
		default:
			Debug.Log ("### SelectedStore is incorrect!!");
			return string.Empty;
		}
	}
	public static string GetStoreUrl(games_id g) {
		switch (SelectedStore) {
		case Store.AppStore:
			return g.ios_url;
		case Store.PlayStore:
			return g.android_url;
		case Store.AmazonPaid:
			return g.amazon_url_paid;
		case Store.AmazonUnderground:
			return g.amazon_url;
		default:
			Debug.Log ("### SelectedStore is incorrect!!");
			return string.Empty;
		}
	}
	public static string GetAppID(games_id g) {
		switch (SelectedStore) {
		case Store.AppStore:
			return g.AppIDiOS;
		case Store.PlayStore:
			return g.AppIDAndroid;
		case Store.AmazonPaid:
			return g.AppIDAmazon_paid;
		case Store.AmazonUnderground:
			return g.AppIDAmazon;
		default:
			Debug.Log ("### SelectedStore is incorrect!!");
			return string.Empty;
		}
	}
	/// <summary>
	/// Here and in the next two methods, every Amazon build reuses the Android field, so only
	/// AppStore reads a different one.
	/// </summary>
	public static string GetIconURL (cross_marketing cm) {
		switch (SelectedStore) {
		case Store.AppStore:
			return cm.image;
		case Store.PlayStore:
			return cm.image_android;
		case Store.AmazonPaid:
			return cm.image_android;
		case Store.AmazonUnderground:
			return cm.image_android;
		default:
			Debug.Log ("### SelectedStore is incorrect!!");
			return string.Empty;
		}
	}
	public static string GetTopImageURL (cross_marketing cm) {
		switch (SelectedStore) {
		case Store.AppStore:
			return cm.top_image_ios;
		case Store.PlayStore:
			return cm.top_image_android;
		case Store.AmazonPaid:
			return cm.top_image_android;
		case Store.AmazonUnderground:
			return cm.top_image_android;
		default:
			Debug.Log ("### SelectedStore is incorrect!!");
			return string.Empty;
		}
	}
	public static string GetBannerURL (cross_marketing cm) {
		switch (SelectedStore) {
		case Store.AppStore:
			return cm.url;
		case Store.PlayStore:
			return cm.url_android;
		case Store.AmazonPaid:
			return cm.url_android;
		case Store.AmazonUnderground:
			return cm.url_android;
		default:
			Debug.Log ("### SelectedStore is incorrect!!");
			return string.Empty;
		}
	}
	/// <summary>
	/// Amazon builds report "android", which matches their use of the Android fields above.
	/// </summary>
	public static string GetOS () {
		switch (SelectedStore) {
		case Store.AppStore:
			return "ios";
		case Store.PlayStore:
			return "android";
		case Store.AmazonPaid:
			return "android";
		case Store.AmazonUnderground:
			return "android";
		default:
			Debug.Log ("### SelectedStore is incorrect!!");
			return string.Empty;
		}
	}
	/// <summary>
	/// Every valid store returns the same SystemInfo.operatingSystem string; only an invalid store
	/// returns empty.
	/// </summary>
	public static string GetOSVersion() {
		switch (SelectedStore) {
		case Store.AppStore:
			return SystemInfo.operatingSystem;
		case Store.PlayStore:
			return SystemInfo.operatingSystem;
		case Store.AmazonPaid:
			return SystemInfo.operatingSystem;
		case Store.AmazonUnderground:
			return SystemInfo.operatingSystem;
		default:
			Debug.Log ("### SelectedStore is incorrect!!");
			return string.Empty;
		}
	}
	/// <summary>
	/// Does not depend on SelectedStore; writes the identifier to the log and then returns it.
	/// </summary>
	public static string GetUDID () {
		Debug.Log ("#### PARSE DEVICE ID: " + SystemInfo.deviceUniqueIdentifier);
		return SystemInfo.deviceUniqueIdentifier;
	}
}
