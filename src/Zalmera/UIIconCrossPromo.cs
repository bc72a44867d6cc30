/*
 * Shows one cross-promoted game as an icon. It loads the image from a cached local file when the
 * saved record still matches the incoming item, and from the server otherwise. Show decides the
 * source and updates the saved record, then queues Request, which restarts the YRequest coroutine
 * to download, build a sprite and write the PNG back to disk. A click launches the game if a
 * matching package is installed, reports a connection error when offline, or else opens the
 * parental-control screen. CheckPackageAppIsPresent stores the matched package name that
 * StartPackage later launches, so it must run first.
 */
using UnityEngine.UI;
using UnityEngine;
using System;
using System.Collections;

namespace Zalmera
{

	public class UIIconCrossPromo : UIClickable
	{
        public Image imgIcon;
        public Image imgCheckMark;
        [SerializeField]
        public UILoading loader;
        [SerializeField]
        public Sprite defaultImg;
        [SerializeField]
        public bool showLoader = false;
        bool mIsAppLeft;
        private string devicePackageId;

        private Sprite requestedSprite;

        private CrossPromoGameItem _dataRef;

        private string downloadURL;

        private bool _canBeUsed;

        private bool localRequest = false;

        private Coroutine requestRoutine;

        /// <summary>
        /// Created on first access as an empty item, so LoadData and SetData always have a target
        /// before any real data arrives.
        /// </summary>
        private CrossPromoGameItem DataRef
        {
            get{
                if(_dataRef == null)
                {
                    _dataRef = new CrossPromoGameItem(null);
                }
                return _dataRef;
            }
        }

        public bool CanBeUsed
        {
            get { return _canBeUsed; }
            set{ _canBeUsed = value; }
        }

       /// <summary>
       /// Reading checks only imgIcon, but writing reaches every Image below this object, inactive
       /// ones included, so the check mark and other child images switch with it.
       /// </summary>
       public bool Visibility {
            get { return imgIcon.enabled; }
            set { foreach(var img in GetComponentsInChildren<Image>(true))
                { img.enabled = value; }
            }
        }

        public void Show(CrossPromoGameItem cm = null)
        {	
            // A null item returns before any state changes, so the icon keeps whatever it showed
            // before.
            if (cm == null) return;
            downloadURL = string.Empty;
            imgCheckMark.gameObject.SetActive(cm.gamesIDData.isInstalled);
			Active = true;
            if (DataRef.ExistSaveData(uniqueID)){
                DataRef.LoadData(uniqueID);
                if((DataRef.crossMarketingData.updatedAt != cm.crossMarketingData.updatedAt)     || 
                   (DataRef.gamesIDData.updatedAt != cm.gamesIDData.updatedAt)                   ||
                   (DataRef.crossMarketingData.gameID != cm.crossMarketingData.gameID))
                    {
                    localRequest = false;
                    downloadURL = cm.crossMarketingData.serverIconURL;
                    DataRef.SetData(cm , uniqueID);
                    DataRef.SaveData(uniqueID);
                }else{
                    localRequest = true;
                    downloadURL = "file://"+DataRef.crossMarketingData.localIconURL;
                }
            }else{
                localRequest = false;
                downloadURL = cm.crossMarketingData.serverIconURL;
                DataRef.SetData(cm , uniqueID);
                DataRef.SaveData(uniqueID);
            }
            // Request is queued through EventProcessor rather than called here, so the download
            // starts when the queue runs it.
            EventProcessor.instance.QueueEvent(Request);
		}

        /// <summary>
        /// Returns to the default sprite, stops an unfinished download and hides its loader. The
        /// texture is destroyed along with the sprite, because destroying the sprite alone would
        /// leave its texture in memory.
        /// </summary>
        public void Reset()
        {
            imgIcon.sprite = defaultImg;

            if (requestRoutine != null)
            {
                StopCoroutine(requestRoutine);
                requestRoutine = null;
                loader.Hide();
            }

            if (requestedSprite != null)
            {
                Destroy(requestedSprite.texture);
                Destroy(requestedSprite);
                requestedSprite = null;
            }
        }
		public void HandleClick (){
			OpenOnAndroid();
		}

		public void OpenStoreLink(){
            print("storeURL: "+DataRef.gamesIDData.storeURL);
            string storelink = DataRef.gamesIDData.storeURL;
            if(string.IsNullOrEmpty(storelink))
            {
                print("appID: "+DataRef.gamesIDData.appID);
                SingletonNativeAppStore<AppstoreHandler>.Instance.openAppInStore(DataRef.gamesIDData.appID);
            }else{
                // For these links the query gets pid set to the bundle ID, c=icon and an empty
                // af_sub1 parameter appended.
                if(storelink.Contains("app.appsflyer")){
                    string sub = "&af_sub1=";
                    Application.OpenURL(storelink + "?pid=" + DataRef.gamesIDData.bundleID +"&c=icon"+sub);
                }else{
                    Application.OpenURL(storelink);
                }
            }
		}
		void Start(){
			OnClick+=HandleClick;
		}
		void Request ()
		{
			// Only one download runs per icon: a new request stops the previous coroutine before
			// starting another.
			if (requestRoutine != null) StopCoroutine (requestRoutine);
			requestRoutine = StartCoroutine (YRequest ());
		}
		IEnumerator YRequest (){
            if(showLoader){
                loader.Show();
            }else{
                loader.Hide();
            }

            // If a local load was chosen but mtg_<uniqueID>.png is missing under the local data
            // path and the device is online, the server URL is used instead.
            if (localRequest && System.IO.File.Exists(ParseManager.instance.GetLocalDataPath+"/mtg_"+uniqueID+".png") == false && ParseManager.instance.IsOnline)
            {
                downloadURL = DataRef.crossMarketingData.serverIconURL;
            }

			// With a null or empty URL nothing is fetched, and the loader is still hidden at the
			// end.
			if (downloadURL != null && downloadURL.Length > 0) {
				
				using (var www = new WWW (downloadURL)) {
				yield return www;
				// On a download error the current sprite stays and nothing is written to disk.
				if (www.error == null) {
					if (requestedSprite != null) { Destroy (requestedSprite.texture); Destroy (requestedSprite); }
					var tex = www.texture;
					// The sprite covers the whole texture, with its pivot at the bottom-left
					// corner and one pixel per unit.
					requestedSprite = Sprite.Create (tex, new Rect (0, 0, tex.width, tex.height), new Vector2 (0, 0), 1f);
                    requestedSprite.name = DataRef.crossMarketingData.gameID + uniqueID;
                    imgIcon.sprite = requestedSprite;
					imgIcon.color = Color.white;
                    System.IO.File.WriteAllBytes (DataRef.crossMarketingData.localIconURL, imgIcon.sprite.texture.EncodeToPNG());
                    Visibility = true;
				}
				}
			}
            loader.Hide();
		}
		void WasUpdated ()
		{
		}

        //--------------------------------------------------
        //  Handle Android navigation
        //--------------------------------------------------
		public void OpenOnAndroid(){
            string package = DataRef.gamesIDData.bundleID;

            // Order of checks: an installed package is launched, having no network shows the
            // connection error, and any other case marks this icon as selected and opens the
            // parental-control screen.
            if (CheckPackageAppIsPresent(package))
            {
                StartPackage();
            }else if(Application.internetReachability == NetworkReachability.NotReachable){
                UICanvasMainScene.Instance.ConnectionError();
            }else
            {
                UICanvasMainScene.Instance.SelectedItem = this;
                UICanvasMainScene.Instance.ShowScreen(UIScreen.Type.ParentalControl);
            }
		}

        /// <summary>
        /// Scans every installed package and takes the first name that contains the given string,
        /// so a bundle ID "a.b" also matches "a.b.c". The matched name goes into devicePackageId
        /// for StartPackage.
        /// </summary>
        bool CheckPackageAppIsPresent(string package)
        {
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
            AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity"); 
            AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject appList = packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);
            int count = appList.Call<int>("size");

            for (int i = 0; i < count;i++)
            {
                AndroidJavaObject appInfo = appList.Call<AndroidJavaObject>("get", i);
                string packageNew = appInfo.Get<string>("packageName");
                // Each list entry is disposed inside the loop so its Java reference is released
                // before the next one is fetched.
                appInfo.Dispose();
                if (packageNew.Contains(package))
                {
                    devicePackageId = packageNew;
                    return true;
                }
            }
            return false;

        }

        /// <summary>
        /// Launches devicePackageId, which is only set after CheckPackageAppIsPresent has found a
        /// match.
        /// </summary>
        void StartPackage()
        {
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
            AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity"); 
            AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject launchIntent =  packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", devicePackageId);
            ca.Call("startActivity", launchIntent);
        }
	}
}
