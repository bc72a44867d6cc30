/*
 * Drives the loading screen. It sets the background sprite from the shared LoadGameData asset,
 * then loads build scene 1 in the background with activation held back. While loading, it
 * publishes a percentage string and a finished flag for other code to read. The new scene
 * activates only once AllowSceneActivation is called, so a caller waits for isMainSceneLoaded and
 * then calls it. It also wraps the Android external-storage write permission: checking it,
 * checking whether it is blocked after the user was asked, and requesting it with the result
 * forwarded through completedRequest.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using Dollhouse.Core;

namespace Dollhouse.Core
{
    [FastSerializer.IgnoreFastSerialize]
    public class LoadGame : DHMonoBehaviour
    {
        [HideInInspector]
        public bool isMainSceneLoaded;

        [Tooltip("The assigned renderer must have no sprite assigned, it will be automaticaly assigned by the runtime.")]
        public SpriteRenderer backgroundSpriteRenderer;

        /// <summary>
        /// Text such as "45%", rewritten every frame while loading; a progress of 0.456 becomes
        /// (int)45.6 = 45.
        /// </summary>
        [HideInInspector]
        public string loadingStatus = "0%";
        /// <summary>
        /// Kept so AllowSceneActivation can release the held scene later; it is null until
        /// LoadMainScene runs, one frame after Start.
        /// </summary>
        private AsyncOperation asyncLoading;

        public event DHMonoBehaviour.Delegate completedRequest;

        void Awake()
        {
            if(backgroundSpriteRenderer)
            {
                if(LoadGameData.Instance.loadingScreenMainSprite!=null)
                {
                    backgroundSpriteRenderer.sprite = LoadGameData.Instance.loadingScreenMainSprite;
                }else
                {
                    Debug.LogError("LoadGameData.Instance.loadingScreenMainSpriter is not assigned", LoadGameData.Instance);
                }
            }else
            {
                Debug.LogError("BackgroundSpriteRenderer is not assigned", this);
            }
        }

        IEnumerator Start()
        {
            // Waits out the first frame so the loading screen can render before the load begins.
            yield return new WaitForEndOfFrame();
            StartCoroutine(LoadMainScene());
        }

        IEnumerator LoadMainScene()
        {
            asyncLoading = SceneManager.LoadSceneAsync(1);
            // With activation held back, Unity stops reporting progress at 0.9 until activation is
            // allowed, which is why the first loop below stops there.
            asyncLoading.allowSceneActivation = false;

            FastSerializer.SerializationTypes.Startup();
               
            while(asyncLoading.progress < 0.9f)
            {
                loadingStatus = ((int)(asyncLoading.progress*100)).ToString()+"%";
                
                yield return null;
            }

            // The last 10% is animated rather than measured: MoveTowards advances at 1 per second,
            // so going from 0.9 to 1 takes about 0.1 s.
            var progress2 = asyncLoading.progress;
            while (progress2 < 1f)
            {
                progress2 = Mathf.MoveTowards(progress2, 1f, Time.deltaTime);
                loadingStatus = ((int)(progress2*100)).ToString() + "%";
                
                yield return null; 
            }

            isMainSceneLoaded = true;
        }

        public bool CheckForRequiredPermissions()
        {
            if(FrameworkAndroidPluginInterface.IsPermitted(FrameworkAndroidPluginInterface.AndroidPermission.WRITE_EXTERNAL_STORAGE))
            {
                return true;
            }

            return false;
        }

        public bool CheckIfBlocked()
        {
            // Until a request has completed once and stored ASKED, the permission is never
            // reported as blocked.
            if(!PlayerPrefs.HasKey("ASKED"))
            {
                return false;
            }

            Debug.Log("blocked:" + FrameworkAndroidPluginInterface.IsBlocked(FrameworkAndroidPluginInterface.AndroidPermission.WRITE_EXTERNAL_STORAGE));
            return FrameworkAndroidPluginInterface.IsBlocked(FrameworkAndroidPluginInterface.AndroidPermission.WRITE_EXTERNAL_STORAGE);
        }

        public void RequestPermission()
        {
            FrameworkAndroidPluginInterface.RequestPermission(FrameworkAndroidPluginInterface.AndroidPermission.WRITE_EXTERNAL_STORAGE, rezult => 
            {
                Debug.Log(rezult);
                int val = (int) rezult;
                if (completedRequest != null)
                {
                    completedRequest(val);
                }
                // Marks that the user has been asked, which turns on the real check in
                // CheckIfBlocked.
                PlayerPrefs.SetInt ("ASKED", 1);
                PlayerPrefs.Save ();
            });
        }

        public void AllowSceneActivation()
        {
            asyncLoading.allowSceneActivation = true;
        }
    }
}
