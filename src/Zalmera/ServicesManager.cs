/*
 * Runs startup in a fixed order on an object that survives scene loads. Start subscribes to
 * FBManager's completion event and initializes Firebase. When that reports, whatever its bool,
 * StoreValidation and then Appsflyer are initialized, and when Appsflyer reports, the main UI
 * canvas is initialized. Each handler unsubscribes itself, so a repeated event does not rerun the
 * steps.
 */
using UnityEngine;

namespace Zalmera
{
    public class ServicesManager : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        // Use this for initialization
        void Start()
        {
            Initialize ();
        }

        void Initialize ()
        {
            Debug.Log ("### ServicesManager - Initialize");
            // Subscribing before Initialize ensures that a completion raised during Initialize is
            // not missed.
            FBManager.Instance.OnFirebaseInitializationCmplete += HandleFirebaseInitializationComplete;           
            FBManager.Instance.Initialize ();
        }

        void HandleFirebaseInitializationComplete (bool state)
        {
            Debug.Log ("### ServicesManager - HandleFirebaseInitializationComplete");		
            StoreValidation.Instance.Initialize ();
            FBManager.Instance.OnFirebaseInitializationCmplete -= HandleFirebaseInitializationComplete;
            Appsflyer.Instance.OnAppsflyerComplete += HandleAppsflyerComplete;
            Appsflyer.Instance.Initialize ();
        }

        void HandleAppsflyerComplete (string obj)
        {
            Debug.Log ("### ServicesManager - HandleAppsflyerComplete");
            Appsflyer.Instance.OnAppsflyerComplete -= HandleAppsflyerComplete;
            if (UICanvasMainScene.Instance != null)
                UICanvasMainScene.Instance.Initialize ();
            else
                Debug.LogError ("UICanvasMainScene.Instance is null");
        }
    }
}
