/*
 * Holds the game's room catalogue and a few global settings, and runs as one of the managers
 * DHGameManager drives through its Handle calls. On awake it keeps the screen on, caps the frame
 * rate at 30 and subscribes to the focused and onBeforeReset events of DHGameManager,
 * unsubscribing on disable. On start it sends the camera to startRoom and schedules heart
 * generation on the timed-event dispatcher of DHGameManager: first after generateHeartsFirstTime,
 * then every generateHeartsTime seconds. Each frame it turns the Escape key into closing the
 * cross-promo screen, quitting from the start room, or going back to the current room's previous
 * room.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Dollhouse.Core
{
    ///<summary>
    ///General game manager : singleton already instantiated; Define main values for game;
    ///</summary>
    [Serializable]
    [FastSerializer.IgnoreFastSerialize()]
    public class DHGeneralGameManager : ManagerSingleton<DHGeneralGameManager>
    {

        [Serializable]
        public class RoomInformations
        {
            public string RoomName;

            public string RoomMusicName;
            public bool RoomMusicLoop;
            public float RoomMusicVolume;
            public bool DisableSliderInThisRoom;
            public float leftLimit, rightLimit;
            /// <summary>
            /// navigator is not stored when this class is serialized, unlike the other public
            /// fields.
            /// </summary>
            [NonSerialized]
            public float navigator;

            [UnityEngine.HideInInspector]
            public DHRoom room;

            public List<Sprite> backgrounds = new List<Sprite>();

            public bool show;

            public RoomInformations() { }

            /// <summary>
            /// Keep for compatibility
            /// </summary>
            public void SetFields(string RoomName = "", string RoomMusicName="", bool RoomMusicLoop = true, float RoomMusicVolume = 1, bool DisableSliderInThisRoom = false)
            {
                // Assigns only these five fields; limits, backgrounds, room and show keep their
                // values.
                this.RoomName = RoomName;
                this.RoomMusicName = RoomMusicName;
                this.RoomMusicLoop = RoomMusicLoop;
                this.RoomMusicVolume = RoomMusicVolume;
                this.DisableSliderInThisRoom = DisableSliderInThisRoom;
            }
        }

        #region References
        public RoomInformations startRoom;

        [SerializeField]
        public RoomInformations[] rooms;

        
        /// <summary>
        /// Seconds before the first heart generation; after that, GenerateHearts switches the
        /// interval to generateHeartsTime.
        /// </summary>
        public float generateHeartsFirstTime = 60f;
        public float generateHeartsTime = 180f;
        #endregion

        #region Functions
        ///<summary>
        ///Return the Room Information reference 
        ///</summary>
        public RoomInformations ReturnReferencedRoom(RoomInformations info)
        {
            // Matches by RoomName only and returns the first entry in rooms with that name, so any
            // object with the same name maps to the configured instance; returns null when none
            // matches.
            foreach (RoomInformations room in rooms)
            {
                if (room.RoomName == info.RoomName)
                {
                    return room;
                }
            }
            return null;
        }

        ///<summary>
        ///Return the Room Information reference 
        ///</summary>
        public RoomInformations ReturnReferencedRoom(string name)
        {
            foreach (RoomInformations room in rooms)
            {
                if (room.RoomName == name)
                {
                    return room;
                }
            }
            return null;
        }

        ///<summary>
        ///Returns true if this is the start room 
        ///</summary>
        public bool IsStartRoom(RoomInformations room)
        {
            // The start room here is rooms[0], matched by name; the startRoom field is not
            // consulted, and a null or empty rooms array gives false.
            if (room == null)
            {
                return false;
            }

            if (rooms != null && rooms.Length > 0 && rooms[0].RoomName == room.RoomName)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region MonoBehaviourMethods

        ///<summary>
        ///First thing after awake is called, n this method some things are initalized so its a bit longer than a regular awake
        ///</summary>
        public override void HandleAwake()
        {
            base.HandleAwake();

            // Keeps the device screen from sleeping for the whole session.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Application.targetFrameRate = 30;

            DHGameManager.Instance.focused += AfterFocus;
            DHGameManager.Instance.onBeforeReset += OnBeforeReset;
        }

        private void OnBeforeReset(object sender)
        {
            // The value is irrelevant: HandleStart only checks that the key exists, plays the
            // reset sound after ResetGame reloads the scene, and then deletes the key.
            PlayerPrefs.SetInt("RESET", 0);
        }

        ///<summary>
        ///Called after focused is called, callbacks can be registered on this object 
        ///</summary>
        void AfterFocus(object sender)
        {
            // Reapplied each time DHGameManager raises focused.
            Application.targetFrameRate = 30;
        }

        ///<summary>
        ///First start, one frame after all scripts are loaded
        ///</summary>
        public override void HandleStart()
        {
            if (ManagerSingleton<DHCameraManager>.Instance != null) ManagerSingleton<DHCameraManager>.Instance.GoToRoom(startRoom, 0.5f);
            // Added with beginNow false, so with the default of 60 the first call is due 60
            // seconds after this runs.
            DHGameManager.Instance.eventsDispatcher.AddTimedEvent(GenerateHearts, generateHeartsFirstTime);
            
            if(PlayerPrefs.HasKey("RESET"))
            {
                ManagerSingleton<DHSoundManager>.Instance.PlayGiftSound("Reset");
                PlayerPrefs.DeleteKey("RESET");
            }
        }

        ///<summary>
        ///Frame call
        ///</summary>
        public override void HandleUpdate()
        {
            base.HandleUpdate();

            // Escape is ignored unless the main-scene UI canvas instance exists.
            if (Input.GetKeyDown(KeyCode.Escape) && (bool)Zalmera.UICanvasMainScene.Instance)
            {
                if (Zalmera.UICanvasMainScene.Instance.screenCrossPromo.Active)    //  CrossPromo
                {
                    Zalmera.UICanvasMainScene.Instance.screenCrossPromo.Hide();
                }
                else if (ManagerSingleton<DHGeneralGameManager>.Instance.IsStartRoom(ManagerSingleton<DHCameraManager>.Instance.CurrentRoom))
                {
                    // OnApplicationPause inverts true into the background path, so when it accepts
                    // the call the camera goes to the first room and the game saves before
                    // quitting.
                    DHGameManager.Instance.OnApplicationPause(true);
                    Application.Quit();

                }
                else
                {
                    // Finds the DHRoom tagged with the current room's name and goes to its
                    // PreviousRoom; if none matches, Escape does nothing.
                    foreach (DHRoom cam in DHRoom.rooms)
                    {
                        if (cam.RoomTag.RoomName == ManagerSingleton<DHCameraManager>.Instance.CurrentRoom.RoomName)
                        {
                            ManagerSingleton<DHCameraManager>.Instance.GoToRoom(cam.PreviousRoom, -0.1f);
                            break;
                        }
                    }
                }
            }
        }

        ///<summary>
        ///Called before destroy
        ///</summary>
        public override void HandleDisable()
        {
            base.HandleDisable();
            // Mirrors the subscriptions made in HandleAwake.
            DHGameManager.Instance.focused -= AfterFocus;
            DHGameManager.Instance.onBeforeReset -= OnBeforeReset;
        }
        #endregion

        /// <summary>
        /// Callback generating hearts
        /// </summary>
        /// <param name="sender"></param>
        void GenerateHearts(object sender)
        {
            // The interval is set before generating, and CallIfGood reschedules after the callback
            // returns, so the defaults give calls at 60, 240, 420 seconds and so on after
            // scheduling.
            DHGameManager.Instance.eventsDispatcher.SetTimedEventInterval(GenerateHearts, generateHeartsTime);

            Dollhouse.Extensions.DHEHeart.GenereateHearts();
        }
    }
}
