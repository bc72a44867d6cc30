/*
 * A banner button that shows a cross-promo image. Show decides whether the image comes from the
 * server or from a cached PNG, records this in downloadURL and localRequest, and updates the
 * per-ID save file. It then queues Request, which starts the YRequest coroutine. YRequest loads
 * the image with WWW, replaces the previous sprite, writes the PNG to the local path and enables
 * all child images. This class owns requestedSprite and destroys it, with its texture, before each
 * replacement and in Reset.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Zalmera
{
	public class UIBannerCrossPromo : UIClickable
	{
		public Image imgBanner;
		public UILoading loader;
		public bool showLoader;

		private Color defaultColor;
		private Sprite requestedSprite;
		private CrossPromoGameItem _dataRef;
		private string downloadURL;
        private bool localRequest = false;
		private Coroutine requestRoutine;
		
		/// <summary>
		/// Creates an empty item on first use; Show then fills it from the save file or from cm.
		/// </summary>
		private CrossPromoGameItem DataRef
		{
			get
			{
				if (_dataRef == null)
				{
					_dataRef = new CrossPromoGameItem();
				}
				return _dataRef;
			}
		}
		
		/// <summary>
		/// Reads only imgBanner's enabled flag, but the setter changes every Image under this
		/// object, inactive ones included.
		/// </summary>
		public bool Visibility
		{
			get
			{
				return this.imgBanner.enabled;
			}
			set
			{
				foreach (Image img in GetComponentsInChildren<Image>(true))
				{
					img.enabled = value;
				}
			}
		}
		
		/// <summary>
		/// If no save exists, or the saved updatedAt stamps or gameID differ from cm, it downloads
		/// from cm's server URL and rewrites the save. Otherwise it uses the cached local file.
		/// </summary>
		public void Show(CrossPromoGameItem cm)
		{
			downloadURL = string.Empty;

			this.Active = true;

			if (DataRef.ExistSaveData(this.uniqueID))
			{
				DataRef.LoadData(this.uniqueID);
				if (DataRef.crossMarketingData.updatedAt != cm.crossMarketingData.updatedAt ||
				    DataRef.crossMarketingData.gameID != cm.crossMarketingData.gameID ||
				    DataRef.gamesIDData.updatedAt != cm.gamesIDData.updatedAt)
				{
					// Types other than BigBanner and SmallBanner leave downloadURL empty, so
					// YRequest fetches nothing.
					if (type == Type.BigBanner)
					{
						downloadURL = cm.crossMarketingData.serverBigBannerURL;
					}
					else if (type == Type.SmallBanner)
					{
						downloadURL = cm.crossMarketingData.serverSmallBannerURL;
					}

					DataRef.SetData(cm, uniqueID);
					DataRef.SaveData(uniqueID);
                    localRequest = false;
				}
				else
				{
					// An empty local path leaves downloadURL empty, but localRequest is still
					// true, so YRequest can switch to the server URL if the cached file is
					// missing.
					if (type == Type.BigBanner && DataRef.crossMarketingData.localBigBannerURL.Length > 0)
					{
						downloadURL = "file://" + DataRef.crossMarketingData.localBigBannerURL;
					}
					else if (type == Type.SmallBanner && DataRef.crossMarketingData.localSmallBannerURL.Length > 0)
					{
						downloadURL = "file://" + DataRef.crossMarketingData.localSmallBannerURL;
					}
                    localRequest = true;
                }
			}
			else
			{
				if (type == Type.BigBanner)
				{
					downloadURL = cm.crossMarketingData.serverBigBannerURL;
				}
				else if (type == Type.SmallBanner)
				{
					downloadURL = cm.crossMarketingData.serverSmallBannerURL;
				}

				DataRef.SetData(cm, uniqueID);
				DataRef.SaveData(uniqueID);
                localRequest = false;
            }

            // Hands Request to EventProcessor instead of starting the coroutine here.
            EventProcessor.instance.QueueEvent(Request);
		}
		
		/// <summary>
		/// Makes the banner transparent and cancels any download in progress, hiding the loader
		/// only in that case. The runtime-created sprite and texture are destroyed explicitly.
		/// </summary>
		public void Reset()
		{
			imgBanner.sprite = null;
			imgBanner.color = new Color(1f, 1f, 1f, 0f);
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

		private void Request()
		{
			// Stops an earlier download so that only one YRequest assigns the sprite.
			if (requestRoutine != null)
			{
				StopCoroutine(requestRoutine);
			}
			requestRoutine = StartCoroutine(YRequest());
		}

		private IEnumerator YRequest()
		{
			if (showLoader)
			{
				loader.Show();	
			}
			else
			{
				loader.Hide();
			}
            
            if (localRequest && !System.IO.File.Exists(ParseManager.instance.GetLocalDataPath + "/mtg_" + uniqueID + ".png"))
            {
                if (type == Type.BigBanner && ParseManager.instance.IsOnline)
                {
                    downloadURL = DataRef.crossMarketingData.serverBigBannerURL;
                }
                else if (type == Type.SmallBanner && ParseManager.instance.IsOnline)
                {
                    downloadURL = DataRef.crossMarketingData.serverSmallBannerURL;
                }
            }

            // A null or empty URL means nothing is fetched; the loader is still hidden at the end.
            if (downloadURL != null && downloadURL.Length > 0)
			{
				WWW www = new WWW(downloadURL);                
                try
                {
                yield return www;
                // On error the current sprite and visibility stay unchanged.
                if (www.error == null)
                {
                    Texture2D tex = www.texture;
                    if (requestedSprite != null)
                    {
                        Destroy(requestedSprite.texture);
                        Destroy(requestedSprite);
                    }
                    // Pivot at the bottom-left corner, one pixel per unit.
                    requestedSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0), 1f);
                    requestedSprite.name = DataRef.crossMarketingData.gameID + uniqueID;
                    imgBanner.sprite = requestedSprite;
                    imgBanner.color = new Color(1f, 1f, 1f, 1f);

                    if (type == Type.BigBanner)
                    {
                        // Encodes and writes the PNG even when the image was itself loaded from
                        // that local file.
                        System.IO.File.WriteAllBytes(DataRef.crossMarketingData.localBigBannerURL, imgBanner.sprite.texture.EncodeToPNG());
                    }
                    else if (type == Type.SmallBanner)
                    {
                        System.IO.File.WriteAllBytes(DataRef.crossMarketingData.localSmallBannerURL, imgBanner.sprite.texture.EncodeToPNG());
                    }
                    Visibility = true;
                }
                }
                finally
                {
                    www.Dispose();
                }
			}
			
			loader.Hide();	
		}
	}
}
