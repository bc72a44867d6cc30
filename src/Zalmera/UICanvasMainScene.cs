/*
 * Owns the cross-promo screen, the parental-control screen, and the banner and message popups, and
 * routes show and hide requests by enum type. Awake publishes the static Instance and hides every
 * child screen and popup. Initialize starts YStart, which waits for the camera manager and, when
 * saving is enabled, for the game to start, then resets the screens and initializes ParseManager.
 * HandleCompleteAllRequests may show the banner, fires OnShowInGameBtn for the in-game button, and
 * fills the cross-promo screen with icons one per frame.
 */
namespace Zalmera
{
    using System.Collections;

    using UnityEngine;
    using Dollhouse.Core;

    //Master class for all the screens
    //Add a UI prefab to the Ui folder
    //Initialize Instance with the new UI screen
    //Create a enum in the screen class to know which screen to show
    //--------------------------------------------------------------------------------
    public class UICanvasMainScene : MonoBehaviour
    {
        //---------------------------------------------------------------
        // VARIABLES :
        //---------------------------------------------------------------
        public System.Action OnShowInGameBtn;

        //Public Object Refs
        public static UICanvasMainScene Instance;

        public UIPopUpBanner popUpBanner;

        public UIPopUpMessage popUpMessage;

        public UIScreenCrossPromo screenCrossPromo;
        public UIScreenParentalControl screenParentalControl;

        public UIIconCrossPromo crossPromoIconPrefab;

        Coroutine instantiateIconsRoutine;

        /// <summary>
        /// Set to true by the in-game button when it is first shown. Buttons whose Start runs later
        /// read it and start active.
        /// </summary>
        public bool doNotDisableCrossPromoInGameButton = false;

        /// <summary>
        /// The icon whose store link the parental gate opens after a correct answer. It may be
        /// null.
        /// </summary>
        public UIIconCrossPromo SelectedItem { get; set; }

        /// <summary>
        /// Must be called for the screens to be reset and ParseManager initialized, because Awake
        /// alone only hides them.
        /// </summary>
        public void Initialize()
        {
            Debug.Log("### MAIN CANVAS: Start initilization...");

            StopCoroutine(YStart());
            StartCoroutine(YStart());
        }

        //---------------------------------------------------------------
        // PUBLIC METHODS :
        //---------------------------------------------------------------
        public void ShowScreen(UIScreen.Type type)
        {
            // Types other than CrossPromo and ParentalControl are ignored.
            switch (type)
            {
                case UIScreen.Type.CrossPromo:
                    {
                        screenCrossPromo.Show();
                        break;
                    }
                case UIScreen.Type.ParentalControl:
                    {
                        screenParentalControl.Show();
                        break;
                    }
            }
        }

        public void HideScreen(UIScreen.Type type)
        {
            switch (type)
            {
                case UIScreen.Type.CrossPromo:
                    {
                        screenCrossPromo.Hide();
                        break;
                    }
                case UIScreen.Type.ParentalControl:
                    {
                        screenParentalControl.Hide();
                        break;
                    }
            }
        }

        public void ShowPopup(UIPopup.Type type)
        {
            // Only Message popups are handled, and other types do nothing.
            switch (type)
            {
                case UIPopup.Type.Message:
                    {
                        popUpMessage.Show();
                        break;
                    }
            }
        }

        public void HidePopup(UIPopup.Type type)
        {
            switch (type)
            {
                case UIPopup.Type.Message:
                    {
                        popUpMessage.Hide();
                        break;
                    }
            }
        }

        /// <summary>
        /// Reports a connection problem by showing the message popup.
        /// </summary>
        public void ConnectionError()
        {
            ShowPopup(UIPopup.Type.Message);
        }

        //---------------------------------------------------------------
        // PROTECTED METHODS :
        //---------------------------------------------------------------
        void Awake()
        {
            //DONT DESTROY THE CANVAS
            DontDestroyOnLoad(gameObject);

            // Each canvas that wakes overwrites Instance, so the last one awakened is the one the
            // other scripts reach.
            Instance = this;

            // The true argument includes inactive children, so every screen and popup starts
            // hidden whether or not it was active in the scene.
            UIScreen[] screens = GetComponentsInChildren<UIScreen>(true);
            foreach (var screen in screens)
            {
                screen.Hide();
            }
            UIPopup[] popups = GetComponentsInChildren<UIPopup>(true);
            foreach (var popup in popups)
            {
                popup.Hide();
            }
        }

        void OnDestroy()
        {
            // Each unsubscription has its own catch, so a failure in one, such as a manager
            // already gone during teardown, neither throws nor skips the other.
            try
            {
                ParseManager.instance.OnCompleteAllRequests -= HandleCompleteAllRequests;
            }
            catch
            {

            }

            try
            {
                ManagerSingleton<DHCameraManager>.Instance.onRoomChanged -= HandleRoomChange;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Reuses the first icon with CanBeUsed set, marking it used and visible. Only when no icon
        /// is free does it create one, named and given a uniqueID from the item-name prefix plus
        /// the current icon count, for example the prefix followed by "3" when three icons exist.
        /// New icons start used and hidden.
        /// </summary>
        void GetNewItem()
        {
            UIIconCrossPromo icon = null;
            UIIconCrossPromo[] iconCrossPromoList = screenCrossPromo.bottomContent.GetComponentsInChildren<UIIconCrossPromo>(true);
            foreach (UIIconCrossPromo item in iconCrossPromoList)
            {
                if (item.CanBeUsed)
                {
                    icon = item;
                    icon.CanBeUsed = false;
                    icon.Visibility = true;
                    return;
                }
            }
            int finalIndex = screenCrossPromo.bottomContent.GetComponentsInChildren<UIIconCrossPromo>(true).Length;
            icon = Instantiate(crossPromoIconPrefab, screenCrossPromo.bottomContent.transform);
            icon.uniqueID = ParseManager.instance.GetGameItemNamePrefix + finalIndex.ToString();
            icon.name = ParseManager.instance.GetGameItemNamePrefix + finalIndex.ToString();
            icon.transform.localScale = Vector3.one;
            icon.CanBeUsed = false;
            icon.Visibility = false;
        }
        //---------------------------------------------------------------
        // PRIVATE METHODS :
        //---------------------------------------------------------------
        void Reset()
        {
            // Clears the cross-promo screen, resets and hides the banner, then initializes
            // ParseManager again.
            screenCrossPromo.Reset();
            popUpBanner.Reset();
            popUpBanner.Hide();
            ParseManager.instance.Initialize();
        }
        //---------------------------------------------------------------
        // COROUTINES :
        //---------------------------------------------------------------
        IEnumerator YStart()
        {
            // Waits for the camera manager, whose current room the banner logic reads.
            yield return new WaitUntil(() => ManagerSingleton<DHCameraManager>.Instance != null);
            ManagerSingleton<DHCameraManager>.Instance.onRoomChanged += HandleRoomChange;
            ParseManager.instance.OnCompleteAllRequests -= HandleCompleteAllRequests;
            ParseManager.instance.OnCompleteAllRequests += HandleCompleteAllRequests;

            // Only when saving is enabled does it also wait for GameStarted before resetting.
            if (MonoSingleton<DHGameManager>.Instance.enableSaving)
            {
                yield return new WaitUntil(() => MonoSingleton<DHGameManager>.Instance.GameStarted);
            }
            Reset();

            Debug.Log("### MAIN CANVAS: YStart complete");
        }

        IEnumerator YInstantiateCrossPromoIcons()
        {
            // Runs as many times as the larger of the games-list count and the existing icon
            // count. With 5 games and 3 icons, it calls GetNewItem 5 times, and each call reuses a
            // free icon or adds one.
            int countGamesList = ParseManager.instance.GetGamesList.Count;
            int countChilds = screenCrossPromo.bottomContent.GetComponentsInChildren<UIIconCrossPromo>(true).Length;
            int count = 0;
            if (countGamesList > countChilds)
            {
                count = countGamesList;
            }
            else
            {
                count = countChilds;
            }
            for (int i = 0; i < count; i++)
            {
                GetNewItem();
                // Waits one frame between icons, so the icons are created across several frames.
                yield return null;
            }
        }

        //---------------------------------------------------------------
        // EVENTS HANDLERS:
        //---------------------------------------------------------------
        void HandleRoomChange(DHGeneralGameManager.RoomInformations Info)
        {
            // Entering the start room shows the banner only when a promo game exists and the
            // banner is not already active. Any other room hides it.
            if (ManagerSingleton<DHGeneralGameManager>.Instance.IsStartRoom(Info) && ParseManager.instance.PromoGame != null && !popUpBanner.Active )
            {
                popUpBanner.Show();
            }

            if (!ManagerSingleton<DHGeneralGameManager>.Instance.IsStartRoom(Info))
            {
                popUpBanner.Hide();
            }
        }

        void HandleCompleteAllRequests(ParseManager.RequestResult result)
        {
            Debug.Log("### MAIN CANVAS: result - " + result);
            // The banner shows only on NO_EXCEPTION and only when the camera is already in the start
            // room. OnShowInGameBtn and the icon build run whatever the result.
            if (result == ParseManager.RequestResult.NO_EXCEPTION)
            {
                if (ManagerSingleton<DHGeneralGameManager>.Instance.IsStartRoom(ManagerSingleton<DHCameraManager>.Instance.CurrentRoom))
                {
                    popUpBanner.Show();
                }
            }

            if (OnShowInGameBtn != null)
            {
                OnShowInGameBtn();
            }

            if (instantiateIconsRoutine != null)
            {
                StopCoroutine(instantiateIconsRoutine);
            }
            instantiateIconsRoutine = StartCoroutine(YInstantiateCrossPromoIcons());
        }
    }
}
