// Scenes 3, "GPSMap" (the travel map), and 4, "CarMap" (the map with the car).
using System;
using System.IO;
using Dollhouse.Core;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dollhouse.Start
{
    /// <summary>
    /// Each builder creates its objects with Build.Root, Build.Child and the local helpers, fills
    /// in the references that the game's inspector would hold, and calls Build.Wake only as its
    /// last step, once all of them are set.
    /// </summary>
    public static class MapScenes
    {
        // The travel map: GPSMapManager on a screen canvas, its map (the scrolled content with the roads and the
        // buildings) under a ScrollRectEnsureVisible, the sliding menu (its destination buttons in a row) and the
        // finish button. Its map data, set in the inspector in the game, is Start/mapData.json beside the program.
        public static void BuildGpsMap()
        {
            // Without an EventSystem in the scene, the UI Buttons made below receive no clicks or
            // taps.
            Dollhouse.Start.Build.Root("EventSystem").AddComponent<EventSystem>();
            GameObject root = Dollhouse.Start.Build.Root("GPSMap");
            root.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            GPSMapManager manager = root.AddComponent<GPSMapManager>();

            // The view spans the whole 1280x720 overlay canvas and serves as both the scroller and
            // its own viewport. Rect positions each child from its parent's centre, so (0, 0) here
            // is the centre of the screen.
            RectTransform view = Rect(root, "Map", 0, 0, 1280, 720);
            ScrollRectEnsureVisible mover = view.gameObject.AddComponent<ScrollRectEnsureVisible>();
            mover.viewport = view;
            manager.content = Rect(view.gameObject, "Content", 0, 0, 100, 100).gameObject.AddComponent<Image>();
            mover.content = manager.content.rectTransform;
            // The three containers are zero-size children of the scrolled content, so whatever
            // goes into them moves with the map. Later siblings draw on top in UI, so waypoints
            // cover houses and houses cover roads.
            manager.roadParent = Rect(manager.content.gameObject, "Roads", 0, 0, 0, 0);
            manager.houseParent = Rect(manager.content.gameObject, "Houses", 0, 0, 0, 0);
            manager.waypointParent = Rect(manager.content.gameObject, "Waypoints", 0, 0, 0, 0);

            // The menu's centre is 498 below the screen's centre and its height is 276, so its top
            // edge is at -498 + 138 = -360. That is the bottom edge of a 720-high screen, so the
            // menu starts just out of view.
            manager.menu = Rect(root, "Menu", 0, -498, 1280, 276).gameObject;
            manager.menuButtonsParent = Rect(manager.menu, "Buttons", 0, 0, 1280, 200);
            HorizontalLayoutGroup row = manager.menuButtonsParent.gameObject.AddComponent<HorizontalLayoutGroup>();
            row.spacing = 60;
            row.childAlignment = TextAnchor.MiddleCenter;
            // This button hangs above the menu. Its centre is 168 over the menu's, so it spans 138
            // to 198 in the menu, which is -360 to -300 on screen. It stays visible at the bottom
            // while the menu is out of view.
            Rect(manager.menu, "MenuButton", 0, 168, 120, 60).gameObject.AddComponent<Image>().gameObject.AddComponent<Button>();
            // Centred 300 above the screen's centre and 80 high, the finish button spans 260 to
            // 340, inside the top edge at 360.
            manager.finishButton = Rect(root, "FinishButton", 0, 300, 160, 80).gameObject.AddComponent<Image>().gameObject.AddComponent<Button>();

            manager.map_button_prefab = Host.Prefab("MapButton", go =>
            {
                go.AddComponent<Image>();
                Rect(go, "CurrentHint", 0, 70, 60, 30).gameObject.AddComponent<Image>();
                Rect(go, "Highlight", 0, 0, 140, 140).gameObject.AddComponent<Image>();
            }).AddComponent<Button>();
            manager.menu_button_prefab = Host.Prefab("MenuButton", go =>
            {
                go.AddComponent<Image>();
                Rect(go, "Icon", 0, 0, 80, 80).gameObject.AddComponent<Image>();
            }).AddComponent<Button>();
            manager.car_prefab = Host.Prefab("Car", go =>
            {
                go.AddComponent<Image>().sprite = Art.Sprite("MapCar", 80, 50);
                // The car sprite is 80 wide, so x = -40 puts the exhaust at its left edge. With
                // playOnAwake off, it emits nothing until it is played.
                ParticleSystem.MainModule exhaust = Rect(go, "Exhaust", -40, 0, 10, 10).gameObject.AddComponent<ParticleSystem>().main;
                exhaust.playOnAwake = false;
            });
            // A pivot at the left middle makes a road grow rightward from its own position when it
            // is widened, and turn about that end when it is rotated.
            manager.path_prefab = Host.Prefab("Road", go => go.AddComponent<Image>().rectTransform.pivot = new Vector2(0f, 0.5f));

            // The path is taken from the program's directory, not the working directory, and
            // File.ReadAllText throws if the file is missing.
            string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Start", "mapData.json"));
            // Wrapping the file as the value of gpsMapData makes FromJsonOverwrite fill that one
            // field of the manager and leave every reference set above as it is.
            JsonUtility.FromJsonOverwrite("{\"gpsMapData\":" + json + "}", manager);
            GPSMapData data = JsonUtility.FromJson<GPSMapData>(json);
            // The file is parsed a second time, into its own GPSMapData, to read the texture
            // names. houseTextures holds one 120x120 texture per building, in the file's order.
            manager.backgroundTexture = Art.Sprite(data.mapTexture, 1600, 900).texture;
            manager.houseTextures = Array.ConvertAll(data.buildings, b => Art.Sprite(b.texture, 120, 120).texture);
            Dollhouse.Start.Build.Wake();
        }

        // The map with the car, seen from above and behind: GenerateMap lays the roads and the vMapGrid on the
        // ground (the x-z plane), a tap on a road sends the car there along the A* path, a drag pans the camera.
        public static void BuildCarMap()
        {
            GameObject cameraObject = Dollhouse.Start.Build.Root("MapCamera");
            cameraObject.tag = "MainCamera";
            // Looking 45 degrees down from 16 up and 16 back, the camera's line of sight meets the
            // ground plane y = 0 at the origin. The MainCamera tag lets Camera.main find it.
            cameraObject.transform.position = new Vector3(0f, 16f, -16f);
            cameraObject.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
            cameraObject.AddComponent<Camera>();
            Dollhouse.Start.Build.Root("EventSystem").AddComponent<EventSystem>();

            GameObject mapObject = Dollhouse.Start.Build.Root("Map");
            mapObject.AddComponent<vMapGrid>().nodeRadius = 0.5f;
            vMapPathfinding pathfinding = mapObject.AddComponent<vMapPathfinding>();
            GenerateMap map = mapObject.AddComponent<GenerateMap>();
            map.pathfinding = pathfinding;
            // The ground is 30 by 30 units, centred at z = -1. Flat asks for 100 sprite pixels per
            // unit, so its sprite is 3000x3000. The ground and the building get different physics
            // layers.
            Flat(Dollhouse.Start.Build.Child(mapObject, "Ground"), new Vector3(0f, 0f, -1f), "CarMapGround", 30, 30, PhysicsLayer.L_FLOOR_CHARACTER());
            Flat(Dollhouse.Start.Build.Child(mapObject, "Building"), new Vector3(-0.5f, 0.5f, -1f), "MapBuilding", 3, 3, PhysicsLayer.L_FLOOR());

            GameObject carObject = Dollhouse.Start.Build.Root("Car");
            carObject.transform.position = new Vector3(-4f, 0.2f, 3.5f);
            carObject.AddComponent<Rigidbody>();
            MapCar car = carObject.AddComponent<MapCar>();
            car.map = map;
            car.navigateByClick = true;
            car.wheels = new Transform[0];
            car.backRenderer = CarView(carObject, "Back");
            car.frontRenderer = CarView(carObject, "Front");
            car.backwardRenderer = CarView(carObject, "Backward");
            car.forwardRenderer = CarView(carObject, "Forward");
            // One CarTarget transform is shared: the car and the pathfinding both read it, and the
            // car's own transform is the pathfinding's seeker.
            car.target = Dollhouse.Start.Build.Root("CarTarget").transform;
            pathfinding.seeker = carObject.transform;
            pathfinding.target = car.target;

            MapNavigator navigator = Dollhouse.Start.Build.Root("Navigator").AddComponent<MapNavigator>();
            navigator.car = car;
            // The camera's bounds (near, far) are private serialized fields: set as the scene file holds them.
            JsonUtility.FromJsonOverwrite("{\"minX\":{\"x\":-8,\"y\":-12},\"maxX\":{\"x\":8,\"y\":12},\"minZ\":{\"x\":-25,\"y\":-29},\"maxZ\":{\"x\":-9,\"y\":-5}}", navigator);
            Dollhouse.Start.Build.Wake();
        }

        static RectTransform Rect(GameObject parent, string name, float x, float y, float width, float height)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            RectTransform rect = (RectTransform)go.transform;
            rect.SetParent(parent.transform, false);
            rect.localPosition = new Vector3(x, y, 0f);
            // With the default anchors, both at the parent's centre, sizeDelta equals the
            // rectangle's size in canvas units.
            rect.sizeDelta = new Vector2(width, height);
            return rect;
        }

        // Lying on the ground: its sprite and collider in the x-z plane.
        static void Flat(GameObject go, Vector3 position, string sprite, float width, float depth, int layer)
        {
            go.transform.localPosition = position;
            // Turning 90 degrees about x lays the sprite's x-y plane onto the world's x-z plane,
            // so width runs along x and depth along z.
            go.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
            Dollhouse.Start.Build.Sprite(go, sprite, (int)(width * 100), (int)(depth * 100));
            Dollhouse.Start.Build.Box(go, width, depth, layer, false);
        }

        static SpriteRenderer CarView(GameObject car, string side)
        {
            GameObject go = Dollhouse.Start.Build.Child(car, side);
            go.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
            // Each of the four views is a flat 100x60 sprite named MapCar plus its side, lying in
            // the x-z plane like the ground.
            return Dollhouse.Start.Build.Sprite(go, "MapCar" + side, 100, 60);
        }
    }
}
