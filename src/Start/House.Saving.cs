// Saving: what the house's save needs beside the rooms. The ResourcesContainer's list of assets; things on the living
// room's wall kept by the static savers (a plant that grows when tapped, a cupboard whose door opens, twin blinds); a
// wall lamp and a shareable teddy bear saved with the room; the reset button. The environment variable DOLLHOUSE_GAME
// names the game, so that two games of one gameType can share the group folder.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Dollhouse.Core;
using Dollhouse.Custom;
using Dollhouse.Extensions;
using FastSerializer;
using UnityEngine;
using UnityEngine.UI;

namespace Dollhouse.Start
{
    public static partial class HouseScene
    {
        static partial void AddSaving()
        {
            string name = System.Environment.GetEnvironmentVariable("DOLLHOUSE_GAME");
            if (!string.IsNullOrEmpty(name))
                Game.GameName = name;
            Dollhouse.Start.Build.Root("ArtResources").AddComponent<ArtResources>();
            GameObject room = Rooms["LivingRoom"].gameObject, saved = Rooms["LivingRoom"].SaveHierarchy;

            // A plant whose leaves grow and shrink on a tap; their TransformSaver keeps the scale.
            GameObject plant = WallClickable(room, "Plant", 4.5f, 7f);
            GameObject leaves = Dollhouse.Start.Build.Child(plant, "Leaves", 0f, 0.6f);
            Dollhouse.Start.Build.Sprite(leaves, "PlantLeaves", 100, 60, SpriteLayer.Interactive, 1);
            leaves.AddComponent<TransformSaver>().ID = 1201;
            Dollhouse.Start.Build.Sprite(Dollhouse.Start.Build.Child(leaves, "Flower", 0f, 0.4f), "PlantFlower", 30, 30, SpriteLayer.Interactive, 2);
            DHCHomeOnClickScale scale = plant.AddComponent<DHCHomeOnClickScale>();
            scale.scalable = leaves.transform;
            scale.intervall = new Vector2(1f, 1.5f);
            scale.duration = 0.3f;
            scale.myPurpose = DHCHomeOnClickScale.purpose.Both;

            // A cupboard whose door opens on a tap; its ChildrensActiveSaver keeps which children are shown.
            GameObject cupboard = WallClickable(room, "Cupboard", 6.5f, 7f);
            GameObject open = Dollhouse.Start.Build.Child(cupboard, "Open");
            Dollhouse.Start.Build.Sprite(open, "CupboardOpen", 100, 100, SpriteLayer.Interactive, 1);
            open.AddComponent<DHIdentifier>().ID = 1211;
            open.SetActive(false);
            cupboard.AddComponent<DHCHomeOnClickObject>().gameobjects = new[] { open };
            cupboard.AddComponent<ChildrensActiveSaver>().ID = 1202;

            // Two blinds that roll down frame by frame on a tap, each the other's twin; DHComponentSavers keep their fields.
            DHEClickObjectAnimation left = Blinds(room, "BlindsLeft", 8.5f, 1221, 1203), right = Blinds(room, "BlindsRight", 9.7f, 1222, 1204);
            left.twins = new RComponent[] { right };
            right.twins = new RComponent[] { left };

            // A wall lamp saved with the room: a tap switches its light on or off.
            GameObject lamp = WallClickable(saved, "WallLamp", 14f, 7.6f);
            SpriteRenderer light = Dollhouse.Start.Build.Sprite(Dollhouse.Start.Build.Child(lamp, "Light", 0f, -0.5f), "WallLampLight", 100, 60, SpriteLayer.Interactive, 1);
            lamp.AddComponent<DHCHomeOnClickSpriteOn>().spriteRenderers = new[] { light };

            // A teddy bear that can go into a character's hand and into the trash; shareable, it travels with the character to
            // another game, and thrown away there it goes back to this one through its Restore folder.
            DHDraggableObject bear = Draggable(Dollhouse.Start.Build.Child(saved, "Bear", 5.5f, 2.3f), 0.5f, 0.6f, "Bear");
            bear.GetComponent<DHIdentifier>().ID = 1231;
            bear.socketTags = new[] { new DHSocketTag(Tag(DHTagsDefinitions.DefaultSocketTags.CharRightHand), Vector2.zero),
                new DHSocketTag(Tag(DHTagsDefinitions.DefaultSocketTags.CharLeftHand), Vector2.zero), new DHSocketTag(Tag(TrashTag), Vector2.zero) };
            bear.gameObject.AddComponent<DHShareItem>().enabledSharing = true;

            // The reset button, top right on a canvas of the scene.
            GameObject canvas = Dollhouse.Start.Build.Root("UICanvasReset");
            canvas.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            GameObject button = new GameObject("ResetButton", typeof(RectTransform));
            button.transform.SetParent(canvas.transform, false);
            RectTransform rect = (RectTransform)button.transform;
            rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(1f, 1f);
            rect.sizeDelta = new Vector2(80f, 80f);
            rect.anchoredPosition = new Vector2(-20f, -20f);
            button.AddComponent<Image>().sprite = Art.Sprite("ResetButton", 80, 80);
            button.AddComponent<Button>().onClick.AddListener(Game.ResetGame);
        }

        static DHEClickObjectAnimation Blinds(GameObject room, string name, float x, int id, int saverId)
        {
            GameObject blinds = WallClickable(room, name, x, 7f);
            blinds.AddComponent<DHIdentifier>().ID = id;
            DHEClickObjectAnimation animation = blinds.AddComponent<DHEClickObjectAnimation>();
            animation.objects = new GameObject[3];
            for (int i = 0; i < animation.objects.Length; i++)
                Dollhouse.Start.Build.Sprite(animation.objects[i] = Dollhouse.Start.Build.Child(blinds, "Blinds" + i), "Blinds" + i, 100, 100, SpriteLayer.Interactive, 1);
            DHComponentSaver saver = blinds.AddComponent<DHComponentSaver>();
            saver.component = animation;
            saver.ID = saverId;
            return animation;
        }

        // A tappable thing on the wall of a room.
        static GameObject WallClickable(GameObject room, string name, float x, float y)
        {
            GameObject go = Dollhouse.Start.Build.Child(room, name, x, y);
            Dollhouse.Start.Build.Sprite(go, name, 100, 100, SpriteLayer.Interactive);
            Dollhouse.Start.Build.Box(go, 1f, 1f, PhysicsLayer.L_INTERACTIVE(), true);
            go.AddComponent<UnityEngine.Rendering.SortingGroup>();
            go.AddComponent<DHClickableObject>();
            return go;
        }
    }

    // What the editor put in the scene's ResourcesContainer: the assets that the house uses (the art, the prefabs and
    // animator controllers that its scripts name), each under a hash of its kind and name, so that the serializers write
    // them as hashes and find them again. Wakes after the container, with the house whole.
    public class ArtResources : MonoBehaviour
    {
        void Awake()
        {
            HashSet<Object> assets = new HashSet<Object>(Art.All());
            foreach (GameObject go in StandIn.Host.AllGameObjects())
                foreach (Component component in go.GetComponents<Component>())
                {
                    if (component is Animator)
                        Add(assets, ((Animator)component).runtimeAnimatorController);
                    if (component is MonoBehaviour)
                        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                            if (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
                                Add(assets, field.GetValue(component));
                }
            ResourcesContainer.LocalResourcesList resources = ResourcesContainer.Instance.localReferences;
            foreach (Object asset in assets)
                resources.ResourcesList.Add(new ResourcesContainer.LocalResourcesList.LevelObjectReference { reference = asset, hash = ResourcesContainer.LocalResourcesList.HashString(asset.GetType().Name + "/" + asset.name) });
            resources.ListToDictionary();
        }

        // An asset (not a scene object), or the assets in an array or list.
        static void Add(HashSet<Object> assets, object value)
        {
            if (value is IList)
                foreach (object item in (IList)value)
                    Add(assets, item);
            Object asset = value as Object;
            if (asset != null && !(asset is Component) && !(asset is GameObject && ((GameObject)asset).scene.IsValid()))
                assets.Add(asset);
        }
    }
}