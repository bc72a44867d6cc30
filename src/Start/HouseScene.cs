// Scene 1, "framework": the house. The game manager with its managers, the game camera, the event system and
// the rooms; each part of the house has a builder of its own.
using System.Collections.Generic;
using Dollhouse.Core;
using Dollhouse.Extensions;
using FastSerializer;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dollhouse.Start
{
    public static partial class HouseScene
    {
        /// <summary>
        /// The game manager receives this name in Build. AddSaving may later override the manager's
        /// copy from DOLLHOUSE_GAME; the constant itself never changes.
        /// </summary>
        public const string GameName = "house";
        /// <summary>
        /// The array order fixes each room's position along x, the forward navigation and each
        /// room's PreviousRoom.
        /// </summary>
        public static readonly string[] RoomNames = { "LivingRoom", "Kitchen", "Hotel", "Cinema", "Museum", "Grandparents", "Preschool" };
        /// <summary>
        /// Room i spans i·30 to i·30+24. LivingRoom covers 0 to 24 and Preschool, at i = 6, covers
        /// 180 to 204, with a gap of 6 between neighbours.
        /// </summary>
        public const float RoomWidth = 24f, RoomGap = 6f;

        // What the parts' builders share: the rooms by name, the camera and the managers.
        public static Dictionary<string, DHRoom> Rooms;
        public static Camera GameCamera;
        public static DHGameManager Game;
        public static DHSoundManager Sound;
        /// <summary>
        /// After Build this holds HouseCanvas, not the main canvas.
        /// </summary>
        public static GameObject Canvas;
        public static GameObject Character;

        // The parts of the house, each in a file of its own (House.*.cs); called before the scene wakes.
        static partial void AddDragAndDrop();
        static partial void AddClickables();
        static partial void AddHearts();
        static partial void AddHouseholdItems();
        static partial void AddAreas();
        static partial void AddSaving();
        static partial void AddBuilderButton();
        static partial void AddServices();
        static partial void AddPlayMaker();
        static partial void AddRemaining();

        public static void Build()
        {
            GameObject managerObject = Dollhouse.Start.Build.Root("GameManager");
            // The camera is built before the game manager so that gameCamera can be set on it
            // right away.
            Camera camera = GameCamera = BuildCamera();
            DHGameManager game = Game = managerObject.AddComponent<DHGameManager>();
            game.GameName = GameName;
            game.gameType = DHGameManager.FrameworkPaths.SharedFolderType.mytown;
            game.gameCamera = camera;
            game.enableSaving = game.enableSharing = true;

            DHGeneralGameManager.RoomInformations[] rooms = new DHGeneralGameManager.RoomInformations[RoomNames.Length];
            // Limits follow from the index. For Kitchen, i = 1, the left limit is 30 and the right
            // limit is 54.
            for (int i = 0; i < rooms.Length; i++)
                rooms[i] = new DHGeneralGameManager.RoomInformations { RoomName = RoomNames[i], leftLimit = i * (RoomWidth + RoomGap), rightLimit = i * (RoomWidth + RoomGap) + RoomWidth, RoomMusicLoop = true, RoomMusicVolume = 1f };

            DHCameraManager cameraManager = ScriptableObject.CreateInstance<DHCameraManager>();
            // Shifting 1 by a layer index gives a mask with only that layer's bit set.
            cameraManager.interactiveLayer = 1 << PhysicsLayer.L_INTERACTIVE();
            cameraManager.sensitiveLayer = 1 << PhysicsLayer.L_SOCKET();
            cameraManager.slideSpeed = 1f;
            cameraManager.scrollSpeed = 0.2f;

            DHGeneralGameManager general = ScriptableObject.CreateInstance<DHGeneralGameManager>();
            general.rooms = rooms;
            general.startRoom = rooms[0];

            DHSoundManager sound = Sound = ScriptableObject.CreateInstance<DHSoundManager>();
            sound.thisIsMyTown = Art.Clip("ThisIsMyTown", 3f);
            List<DHSoundManager.DropData> drops = new List<DHSoundManager.DropData>();
            // Each value of the enum gets one drop sound, named "Drop" followed by the value's
            // name.
            foreach (DHSoundManager.GeneralDropSoundClipsType type in System.Enum.GetValues(typeof(DHSoundManager.GeneralDropSoundClipsType)))
                drops.Add(new DHSoundManager.DropData { type = type, clip = Art.Clip("Drop" + type, 0.3f), volume = 1f });
            sound.dropSounds = drops.ToArray();
            sound.consumingSounds = new[] { new DHSoundManager.SoundData { name = "Bite", audio = Art.Clip("Bite", 0.3f) }, new DHSoundManager.SoundData { name = "Drink", audio = Art.Clip("Drink", 0.5f) } };
            sound.giftSounds = new[] { new DHSoundManager.SoundData { name = "Reset", audio = Art.Clip("Reset", 1f) }, new DHSoundManager.SoundData { name = "Gift", audio = Art.Clip("Gift", 1f) } };

            DHPoolManager pool = ScriptableObject.CreateInstance<DHPoolManager>();
            pool.sleepAudioGeneral = Art.Clip("Snore", 2f);
            pool.sleepAudioGirl = Art.Clip("SnoreGirl", 2f);

            game.managers = new List<ScriptableObject> { cameraManager, general, sound, ScriptableObject.CreateInstance<DHSaveManager>(), pool,
                ScriptableObject.CreateInstance<DHGiftsManager>(), ScriptableObject.CreateInstance<DHECharacterDataHolder>() };

            // The container exists before AddSaving runs. That method's ArtResources reads
            // ResourcesContainer.Instance when it wakes.
            Dollhouse.Start.Build.Root("ResourcesContainer").AddComponent<ResourcesContainer>();
            Dollhouse.Start.Build.Root("EventSystem").AddComponent<EventSystem>();

            Rooms = new Dictionary<string, DHRoom>();
            // The modulo wraps the last room's next room to the first, so Preschool's navigator
            // leads back to LivingRoom.
            for (int i = 0; i < rooms.Length; i++)
                Rooms[rooms[i].RoomName] = BuildRoom(rooms[i], rooms[(i + 1) % rooms.Length]);
            // The main canvas keeps itself across loads: made at the first load alone. The house's own buttons lie
            // on a canvas of the house.
            if (Zalmera.UICanvasMainScene.Instance == null)
                BuildCanvas();
            // The shared field now points at the house's own canvas for the part builders below.
            Canvas = Dollhouse.Start.Build.Root("HouseCanvas");
            Canvas.AddComponent<UnityEngine.Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;

            // The parts run after Rooms, GameCamera, Game, Sound and Canvas are set, since they
            // read these fields. Build.Wake comes last, once the whole house exists.
            AddDragAndDrop();
            AddClickables();
            AddHearts();
            AddHouseholdItems();
            AddAreas();
            AddSaving();
            AddBuilderButton();
            AddServices();
            AddPlayMaker();
            AddRemaining();
            Dollhouse.Start.Build.Wake();
        }

        internal static Camera BuildCamera()
        {
            GameObject go = Dollhouse.Start.Build.Root("GameCamera");
            go.tag = "MainCamera";
            // An x of RoomWidth/2, which is 12, centres the camera on LivingRoom. With y at 5 and
            // orthographic size 5, the view spans 0 to 10 vertically. A z of −10 keeps it in front
            // of the sprites.
            go.transform.position = new Vector3(RoomWidth / 2, 5f, -10f);
            Camera camera = go.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 5f;
            camera.farClipPlane = 1000f;
            go.AddComponent<DHCameraBounds>();
            go.AddComponent<AudioListener>();
            return camera;
        }

        // A room: its SaveHierarchy (what is saved), its floor and a navigator to the other room.
        static DHRoom BuildRoom(DHGeneralGameManager.RoomInformations info, DHGeneralGameManager.RoomInformations next)
        {
            GameObject root = Dollhouse.Start.Build.Root(info.RoomName);
            root.transform.position = new Vector3(info.leftLimit, 0, 0);
            // The background is centred at (12, 5) in the room and requested at (int)(24·100),
            // which is 2400 by 1000.
            Dollhouse.Start.Build.Sprite(Dollhouse.Start.Build.Child(root, "Background", RoomWidth / 2, 5f), info.RoomName + "Background", (int)(RoomWidth * 100), 1000, SpriteLayer.Background);
            DHRoom room = root.AddComponent<DHRoom>();
            room.RoomTag = new DHGeneralGameManager.RoomInformations { RoomName = info.RoomName };
            // Adding Length before the modulo keeps the index non-negative. For LivingRoom, at
            // index 0, (0 + 7 − 1) % 7 = 6, which is Preschool.
            room.PreviousRoom = new DHGeneralGameManager.RoomInformations { RoomName = RoomNames[(System.Array.IndexOf(RoomNames, info.RoomName) + RoomNames.Length - 1) % RoomNames.Length] };
            // The two music clips cover 0 to 0.45 and 0.55 to 1 of the interpolation range,
            // leaving a band in between.
            room.backgroundAudioInterpolation = new DHRoom.BackgroundAudioInterpolation { Volume = 1f, soundData = new List<DHRoom.BackgroundAudioInterpolation.AudioInterpolateData> { new DHRoom.BackgroundAudioInterpolation.AudioInterpolateData { clip = Art.Clip(info.RoomName + "Music", 30f), start = 0f, end = 0.45f }, new DHRoom.BackgroundAudioInterpolation.AudioInterpolateData { clip = Art.Clip(info.RoomName + "Music2", 30f), start = 0.55f, end = 1f } } };
            info.room = room;
            room.SaveHierarchy = Dollhouse.Start.Build.Child(root, "SaveHierarchy");

            // The floor lies inside SaveHierarchy, so it belongs to the room's saved part. Its
            // 24×2 box at y 1 spans 0 to 2.
            GameObject floor = Dollhouse.Start.Build.Child(room.SaveHierarchy, "Floor", RoomWidth / 2, 1f);
            floor.AddComponent<UnityEngine.Rendering.SortingGroup>();
            Dollhouse.Start.Build.Box(floor, RoomWidth, 2f, PhysicsLayer.L_FLOOR(), false);
            floor.AddComponent<DHPlacementCollider>();

            // The navigator sits 8 right of the room's centre, at x 20, and 8 up.
            GameObject arrow = Dollhouse.Start.Build.Child(root, "NavigatorTo" + next.RoomName, RoomWidth / 2 + 8f, 8f);
            Dollhouse.Start.Build.Sprite(arrow, "Arrow1", 100, 100, SpriteLayer.Interactive);
            Dollhouse.Start.Build.Box(arrow, 1f, 1f, PhysicsLayer.L_INTERACTIVE(), true);
            arrow.AddComponent<UnityEngine.Rendering.SortingGroup>();
            DHRoomNavigator navigator = arrow.AddComponent<DHRoomNavigator>();
            navigator.goToRoom = next;
            navigator.startLocation = 0f;
            // The navigator is given two arrow frames.
            navigator.arrowSprites = new List<Sprite> { Art.Sprite("Arrow1"), Art.Sprite("Arrow2") };
            return room;
        }

        // The main canvas: built in House.Services.cs.
    }
}
