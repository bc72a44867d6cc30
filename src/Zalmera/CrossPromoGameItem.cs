/*
 * Holds one cross-promotion entry as two structs, one for artwork addresses and update stamps and
 * one for store and launch data, and persists both to a per-ID file in the persistent data folder.
 * Data comes in through SetData, which copies from another item and rebuilds the local paths from
 * the ID. SaveData packs every field into a Save under its enum member name, serializes it and
 * writes the file. LoadData, or the constructor that takes a Save, reads the same keys back,
 * passing a default for each. ExistSaveData checks for the file that LoadData reads, so callers
 * check it first.
 */
using UnityEngine;

namespace Zalmera
{
	public class CrossPromoGameItem
	{
		/// <summary>
		/// Artwork data: server addresses to download from, local file paths to cache into, and the
		/// stamps that UIBannerCrossPromo.Show compares to decide whether to download again.
		/// </summary>
		public struct CrossMarketing
		{
			public int gameID;
			public string localIconURL;
			public string serverIconURL;
			public string dateUpdate;
			public string bannerPriorityColumn;
			public string serverBigBannerURL;
			public string localBigBannerURL;
			public string serverSmallBannerURL;
			public string localSmallBannerURL;
			public string updatedAt;
		}

		/// <summary>
		/// The saved dictionary keys are the member names from ToString, not the numbers, so
		/// renaming a member changes its key and files saved earlier no longer match it.
		/// </summary>
		public enum CrossMarketingKeys
		{
			KEY_CM_GAME_ID = 0,
			KEY_LOCAL_ICON_URL,
			KEY_SERVER_ICON_URL,
			KEY_CM_DATE_UPDATE,
			KEY_BANNER_PRIORITY_COLUMN,
			KEY_SERVER_BIG_BANNER_URL,
			KEY_LOCAL_BIG_BANNER_URL,
			KEY_SERVER_SMALL_BANNER_URL,
			KEY_LOCAL_SMALL_BANNER_URL,
			KEY_CM_UPDATED_AT
		}

		/// <summary>
		/// Store and launch data for the promoted game; its updatedAt is also part of the change
		/// check in UIBannerCrossPromo.Show.
		/// </summary>
		public struct GamesID
		{
			public int gameID;
			public string schemeURL;
			public string appID;
			public int typeUpdate;
			public float versionUpdate;
			public string storeURL;
			public string bundleID;
			public string interstitialList;
			public string updatedAt;
			public bool isInstalled;
		}

		/// <summary>
		/// Names carry CM_ or GID_ prefixes where a field exists in both structs, such as the game
		/// ID, so the two values get distinct keys in the same Save.
		/// </summary>
		public enum GamesIDKeys
		{
			KEY_GID_GAME_ID = 0,
			KEY_URL_SCHEME,
			KEY_APP_ID,
			KEY_TYPE_UPDATE,
			KEY_VERSION_UPDATE,
			KEY_STORE_URL,
			KEY_BUNDLE_ID,
			KEY_INTERSTITIAL_LIST,
			KEY_GID_DATE_UPDATE,
			KEY_GID_UPDATED_AT,
			KEY_IS_INSTALLED
		}

		/// <summary>
		/// These are public struct fields, so members can be assigned in place through the item,
		/// but copying crossMarketingData into a local variable gives a separate copy.
		/// </summary>
		public CrossMarketing crossMarketingData;
		public GamesID gamesIDData;

		/// <summary>
		/// Without a Save, the default, both structs keep default values: zero IDs, false, and null
		/// strings rather than empty ones.
		/// </summary>
		public CrossPromoGameItem(Save saveObj = null)
		{
			// Reads the same keys with the same defaults as LoadData; keep the two in step when
			// adding a field.
			if (saveObj != null)
			{
				crossMarketingData.gameID = Utils.GetInt(saveObj, CrossMarketingKeys.KEY_CM_GAME_ID.ToString(), 0);
				crossMarketingData.localIconURL = Utils.GetString(saveObj, CrossMarketingKeys.KEY_LOCAL_ICON_URL.ToString(), string.Empty);
				crossMarketingData.serverIconURL = Utils.GetString(saveObj, CrossMarketingKeys.KEY_SERVER_ICON_URL.ToString(), string.Empty);
				crossMarketingData.dateUpdate = Utils.GetString(saveObj, CrossMarketingKeys.KEY_CM_DATE_UPDATE.ToString(), string.Empty);
				crossMarketingData.bannerPriorityColumn = Utils.GetString(saveObj, CrossMarketingKeys.KEY_BANNER_PRIORITY_COLUMN.ToString(), string.Empty);
				crossMarketingData.serverBigBannerURL = Utils.GetString(saveObj, CrossMarketingKeys.KEY_SERVER_BIG_BANNER_URL.ToString(), string.Empty);
				crossMarketingData.localBigBannerURL = Utils.GetString(saveObj, CrossMarketingKeys.KEY_LOCAL_BIG_BANNER_URL.ToString(), string.Empty);
				crossMarketingData.serverSmallBannerURL = Utils.GetString(saveObj, CrossMarketingKeys.KEY_SERVER_SMALL_BANNER_URL.ToString(), string.Empty);
				crossMarketingData.localSmallBannerURL = Utils.GetString(saveObj, CrossMarketingKeys.KEY_LOCAL_SMALL_BANNER_URL.ToString(), string.Empty);
				crossMarketingData.updatedAt = Utils.GetString(saveObj, CrossMarketingKeys.KEY_CM_UPDATED_AT.ToString(), string.Empty);

				gamesIDData.gameID = Utils.GetInt(saveObj, GamesIDKeys.KEY_GID_GAME_ID.ToString(), 0);
				gamesIDData.schemeURL = Utils.GetString(saveObj, GamesIDKeys.KEY_URL_SCHEME.ToString(), string.Empty);
				gamesIDData.appID = Utils.GetString(saveObj, GamesIDKeys.KEY_APP_ID.ToString(), string.Empty);
				gamesIDData.typeUpdate = Utils.GetInt(saveObj, GamesIDKeys.KEY_TYPE_UPDATE.ToString(), 0);
				gamesIDData.versionUpdate = Utils.GetFloat(saveObj, GamesIDKeys.KEY_VERSION_UPDATE.ToString(), 0f);
				gamesIDData.storeURL = Utils.GetString(saveObj, GamesIDKeys.KEY_STORE_URL.ToString(), string.Empty);
				gamesIDData.bundleID = Utils.GetString(saveObj, GamesIDKeys.KEY_BUNDLE_ID.ToString(), string.Empty);
				gamesIDData.interstitialList = Utils.GetString(saveObj, GamesIDKeys.KEY_INTERSTITIAL_LIST.ToString(), string.Empty);
				gamesIDData.updatedAt = Utils.GetString(saveObj, GamesIDKeys.KEY_GID_UPDATED_AT.ToString(), string.Empty);
				gamesIDData.isInstalled = Utils.GetBool(saveObj, GamesIDKeys.KEY_IS_INSTALLED.ToString(), false);
			}
		}

		/// <summary>
		/// Copies every field from cm except the three local paths, which are built from uniqueID
		/// instead. For example, with uniqueID "top" each local path becomes persistentDataPath +
		/// "/mtg_top.png".
		/// </summary>
		public void SetData(CrossPromoGameItem cm, string uniqueID)
		{
			crossMarketingData.gameID = cm.crossMarketingData.gameID;
			crossMarketingData.serverIconURL = cm.crossMarketingData.serverIconURL;
			// Icon, big banner and small banner all get the same path, so each uniqueID has a
			// single cached image file, whichever kind is downloaded.
			crossMarketingData.localIconURL = Application.persistentDataPath + "/mtg_" + uniqueID + ".png";
			crossMarketingData.dateUpdate = cm.crossMarketingData.dateUpdate;
			crossMarketingData.bannerPriorityColumn = cm.crossMarketingData.bannerPriorityColumn;
			crossMarketingData.serverBigBannerURL = cm.crossMarketingData.serverBigBannerURL;
			crossMarketingData.localBigBannerURL = Application.persistentDataPath + "/mtg_" + uniqueID + ".png";
			crossMarketingData.serverSmallBannerURL = cm.crossMarketingData.serverSmallBannerURL;
			crossMarketingData.localSmallBannerURL = Application.persistentDataPath + "/mtg_" + uniqueID + ".png";
			crossMarketingData.updatedAt = cm.crossMarketingData.updatedAt;

			gamesIDData.gameID = cm.gamesIDData.gameID;
			gamesIDData.schemeURL = cm.gamesIDData.schemeURL;
			gamesIDData.appID = cm.gamesIDData.appID;
			gamesIDData.typeUpdate = cm.gamesIDData.typeUpdate;
			gamesIDData.versionUpdate = cm.gamesIDData.versionUpdate;
			gamesIDData.storeURL = cm.gamesIDData.storeURL;
			gamesIDData.bundleID = cm.gamesIDData.bundleID;
			gamesIDData.interstitialList = cm.gamesIDData.interstitialList;
			gamesIDData.updatedAt = cm.gamesIDData.updatedAt;
			gamesIDData.isInstalled = cm.gamesIDData.isInstalled;
		}

		/// <summary>
		/// Builds a fresh Save, which already holds its four placeholder entries, sets each field
		/// under its enum-name key, serializes it and writes mtg_&lt;uniqueID&gt;.xml. WriteAllText
		/// replaces any earlier file for the same ID.
		/// </summary>
		public void SaveData(string uniqueID)
		{
			Save saveObj = new Save();

			Utils.Set(saveObj, CrossMarketingKeys.KEY_CM_GAME_ID.ToString(), crossMarketingData.gameID);
			Utils.Set(saveObj, CrossMarketingKeys.KEY_LOCAL_ICON_URL.ToString(), crossMarketingData.localIconURL);
			Utils.Set(saveObj, CrossMarketingKeys.KEY_SERVER_ICON_URL.ToString(), crossMarketingData.serverIconURL);
			Utils.Set(saveObj, CrossMarketingKeys.KEY_CM_DATE_UPDATE.ToString(), crossMarketingData.dateUpdate.ToString());
			Utils.Set(saveObj, CrossMarketingKeys.KEY_BANNER_PRIORITY_COLUMN.ToString(), crossMarketingData.bannerPriorityColumn);
			Utils.Set(saveObj, CrossMarketingKeys.KEY_SERVER_BIG_BANNER_URL.ToString(), crossMarketingData.serverBigBannerURL);
			Utils.Set(saveObj, CrossMarketingKeys.KEY_LOCAL_BIG_BANNER_URL.ToString(), crossMarketingData.localBigBannerURL);
			Utils.Set(saveObj, CrossMarketingKeys.KEY_SERVER_SMALL_BANNER_URL.ToString(), crossMarketingData.serverSmallBannerURL);
			Utils.Set(saveObj, CrossMarketingKeys.KEY_LOCAL_SMALL_BANNER_URL.ToString(), crossMarketingData.localSmallBannerURL);
			Utils.Set(saveObj, CrossMarketingKeys.KEY_CM_UPDATED_AT.ToString(), crossMarketingData.updatedAt);

			Utils.Set(saveObj, GamesIDKeys.KEY_GID_GAME_ID.ToString(), gamesIDData.gameID);
			Utils.Set(saveObj, GamesIDKeys.KEY_URL_SCHEME.ToString(), gamesIDData.schemeURL);
			Utils.Set(saveObj, GamesIDKeys.KEY_APP_ID.ToString(), gamesIDData.appID);
			Utils.Set(saveObj, GamesIDKeys.KEY_TYPE_UPDATE.ToString(), gamesIDData.typeUpdate);
			Utils.Set(saveObj, GamesIDKeys.KEY_VERSION_UPDATE.ToString(), gamesIDData.versionUpdate);
			Utils.Set(saveObj, GamesIDKeys.KEY_STORE_URL.ToString(), gamesIDData.storeURL);
			Utils.Set(saveObj, GamesIDKeys.KEY_BUNDLE_ID.ToString(), gamesIDData.bundleID);
			Utils.Set(saveObj, GamesIDKeys.KEY_INTERSTITIAL_LIST.ToString(), gamesIDData.interstitialList);
			Utils.Set(saveObj, GamesIDKeys.KEY_GID_UPDATED_AT.ToString(), gamesIDData.updatedAt.ToString());
			Utils.Set(saveObj, GamesIDKeys.KEY_IS_INSTALLED.ToString(), gamesIDData.isInstalled);

			// The format is whatever Utils produces, so reading it back must go through the
			// matching Utils.Deserialize<Save>, as LoadData does.
			string dataString = Utils.Serialize(saveObj);
			// Uses the .xml name, unlike the .png image path built in SetData; ExistSaveData and
			// LoadData build the same .xml path.
			System.IO.File.WriteAllText(Application.persistentDataPath + "/mtg_" + uniqueID + ".xml", dataString);
		}

		/// <summary>
		/// Overwrites both structs from the file written by SaveData. File.ReadAllText throws when
		/// the file is missing, so call ExistSaveData first, as UIBannerCrossPromo.Show does.
		/// </summary>
		public void LoadData(string uniqueID)
		{
			string dataString = System.IO.File.ReadAllText(Application.persistentDataPath + "/mtg_" + uniqueID + ".xml");
			// Keys absent from the stored Save are read with the defaults passed below.
			Save saveObj = Utils.Deserialize<Save>(dataString);

			crossMarketingData.gameID = Utils.GetInt(saveObj, CrossMarketingKeys.KEY_CM_GAME_ID.ToString(), 0);
			crossMarketingData.localIconURL = Utils.GetString(saveObj, CrossMarketingKeys.KEY_LOCAL_ICON_URL.ToString(), string.Empty);
			crossMarketingData.serverIconURL = Utils.GetString(saveObj, CrossMarketingKeys.KEY_SERVER_ICON_URL.ToString(), string.Empty);
			crossMarketingData.dateUpdate = Utils.GetString(saveObj, CrossMarketingKeys.KEY_CM_DATE_UPDATE.ToString(), string.Empty);
			crossMarketingData.bannerPriorityColumn = Utils.GetString(saveObj, CrossMarketingKeys.KEY_BANNER_PRIORITY_COLUMN.ToString(), string.Empty);
			crossMarketingData.serverBigBannerURL = Utils.GetString(saveObj, CrossMarketingKeys.KEY_SERVER_BIG_BANNER_URL.ToString(), string.Empty);
			crossMarketingData.localBigBannerURL = Utils.GetString(saveObj, CrossMarketingKeys.KEY_LOCAL_BIG_BANNER_URL.ToString(), string.Empty);
			crossMarketingData.serverSmallBannerURL = Utils.GetString(saveObj, CrossMarketingKeys.KEY_SERVER_SMALL_BANNER_URL.ToString(), string.Empty);
			crossMarketingData.localSmallBannerURL = Utils.GetString(saveObj, CrossMarketingKeys.KEY_LOCAL_SMALL_BANNER_URL.ToString(), string.Empty);
			crossMarketingData.updatedAt = Utils.GetString(saveObj, CrossMarketingKeys.KEY_CM_UPDATED_AT.ToString(), string.Empty);

			gamesIDData.gameID = Utils.GetInt(saveObj, GamesIDKeys.KEY_GID_GAME_ID.ToString(), 0);
			gamesIDData.schemeURL = Utils.GetString(saveObj, GamesIDKeys.KEY_URL_SCHEME.ToString(), string.Empty);
			gamesIDData.appID = Utils.GetString(saveObj, GamesIDKeys.KEY_APP_ID.ToString(), string.Empty);
			gamesIDData.typeUpdate = Utils.GetInt(saveObj, GamesIDKeys.KEY_TYPE_UPDATE.ToString(), 0);
			gamesIDData.versionUpdate = Utils.GetFloat(saveObj, GamesIDKeys.KEY_VERSION_UPDATE.ToString(), 0f);
			gamesIDData.storeURL = Utils.GetString(saveObj, GamesIDKeys.KEY_STORE_URL.ToString(), string.Empty);
			gamesIDData.bundleID = Utils.GetString(saveObj, GamesIDKeys.KEY_BUNDLE_ID.ToString(), string.Empty);
			gamesIDData.interstitialList = Utils.GetString(saveObj, GamesIDKeys.KEY_INTERSTITIAL_LIST.ToString(), string.Empty);
			gamesIDData.updatedAt = Utils.GetString(saveObj, GamesIDKeys.KEY_GID_UPDATED_AT.ToString(), string.Empty);
			gamesIDData.isInstalled = Utils.GetBool(saveObj, GamesIDKeys.KEY_IS_INSTALLED.ToString(), false);
		}

		/// <summary>
		/// Checks only that the file exists, not that it can be deserialized.
		/// </summary>
		public bool ExistSaveData(string uniqueID)
		{
			return System.IO.File.Exists(Application.persistentDataPath + "/mtg_" + uniqueID + ".xml");
		}
	}
}
