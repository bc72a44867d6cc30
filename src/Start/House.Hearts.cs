// The hearts part of the house: hearts in the Kitchen, the heart bar on the camera, the gift screen with three
// gifts of the house pool, the daily reward panel, and in the Kitchen an inventory and a scrollable list.
using System.Collections.Generic;
using Dollhouse.Core;
using Dollhouse.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Dollhouse.Start
{
    public static partial class HouseScene
    {
        /// <summary>
        /// The same three IDs are handed to every DHGiftsManager and given to the three gift
        /// draggables below, index for index with their x homes. DayGiftId is both the seventh
        /// day's reward item and the ID of the DayGift draggable.
        /// </summary>
        public static readonly int[] GiftIds = { 9101, 9102, 9103 };
        public const int DayGiftId = 9110;

        static partial void AddHearts()
        {
            // The ten clips are appended after the existing gift sounds, which stay in place. The
            // array is copied to a list to grow it and then written back. Each clip is loaded with
            // 0.5 and played at volume 1.
            string[] sounds = { "PickHeart", "ButtonPress", "WinGift", "Reveal0", "Reveal1", "Reveal2", "SelectPrize", "DailyWindow", "DailyButton", "PencilWrite" };
            List<DHSoundManager.SoundData> gifts = new List<DHSoundManager.SoundData>(Sound.giftSounds);
            foreach (string sound in sounds)
                gifts.Add(new DHSoundManager.SoundData { name = sound, audio = Art.Clip(sound, 0.5f), volume = 1f });
            Sound.giftSounds = gifts.ToArray();
            foreach (ScriptableObject manager in Game.managers)
                if (manager is DHGiftsManager)
                    ((DHGiftsManager)manager).GiftIdentifiers = GiftIds;

            // Hearts go on the Kitchen's own object, while the gifts below go under its save
            // hierarchy.
            GameObject kitchen = Rooms["Kitchen"].gameObject;
            for (int i = 0; i < 3; i++)
            {
                // x runs 2.5, 4.5, 6.5, and i % 2 raises the middle heart, giving y 7.6, 8.0, 7.6.
                GameObject heart = Clickable(Dollhouse.Start.Build.Child(kitchen, "Heart" + i, 2.5f + i * 2f, 7.6f + 0.4f * (i % 2)), "Heart", 60, 0.6f);
                heart.AddComponent<DHEHeart>();
            }
            // The gifts and the seventh day's gift wait hidden in the Kitchen, where they go once taken.
            GameObject giftHome = Rooms["Kitchen"].SaveHierarchy;
            // homes has one entry per GiftIds entry. An ID added without a home would throw an
            // out-of-range error here.
            float[] homes = { 2.5f, 5.3f, 6.3f };
            for (int i = 0; i < GiftIds.Length; i++)
            {
                // With a name, position and ID this resolves to the five-argument Draggable of
                // this file, which returns a GameObject, not the DHDraggableObject one in
                // House.Drag.cs. Only the first gift flies to its position; the other two are
                // dragged.
                DHGiftItem gift = Draggable(giftHome, "Gift" + i, homes[i], 2.5f, GiftIds[i]).AddComponent<DHGiftItem>();
                gift.type = i == 0 ? DHGiftItem.GiftType.FlyToPositon : DHGiftItem.GiftType.Draggable;
                gift.RoomTag.RoomName = "Kitchen";
            }
            DHDayGiftItem dayGift = Draggable(giftHome, "DayGift", 5.8f, 4.3f, DayGiftId).AddComponent<DHDayGiftItem>();
            dayGift.particleSystemPrefab = Particle();
            dayGift.RoomTag.RoomName = "Kitchen";

            BuildHeartBar();
            // The gifts canvas renders in screen-space-camera mode on GameCamera, 10 units in
            // front of it.
            GameObject canvas = Dollhouse.Start.Build.Root("GiftsCanvas");
            canvas.AddComponent<RectTransform>();
            Canvas ui = canvas.AddComponent<Canvas>();
            ui.renderMode = RenderMode.ScreenSpaceCamera;
            ui.worldCamera = GameCamera;
            ui.planeDistance = 10f;
            BuildGiftSystem(canvas);
            BuildDayReward(canvas);
            BuildInventory(kitchen);
            BuildScrollableList(kitchen);
        }

        // A tappable sprite: a DHClickableObject on a trigger box of the interactive layer.
        static GameObject Clickable(GameObject go, string sprite, int pixels, float size)
        {
            // The square sprite is pixels wide and the trigger box size units wide. The callers
            // keep 100 pixels per unit: 60 px with 0.6, 100 px with 1.
            Dollhouse.Start.Build.Sprite(go, sprite, pixels, pixels, SpriteLayer.Interactive, 10);
            Dollhouse.Start.Build.Box(go, size, size, PhysicsLayer.L_INTERACTIVE(), true);
            go.AddComponent<UnityEngine.Rendering.SortingGroup>();
            go.AddComponent<DHClickableObject>();
            return go;
        }

        // A draggable of the house pool: a trigger box to take it, a solid box to stand on the floor.
        static GameObject Draggable(GameObject parent, string name, float x, float y, int id)
        {
            GameObject go = Dollhouse.Start.Build.Child(parent, name, x, y);
            // The layer is set directly, and the first collider is a trigger left at its default
            // size. The second is solid and 0.8 square. Placement is on the floor only. The sprite
            // is named after the object (for example "Gift0") and the ID is set here.
            go.layer = PhysicsLayer.L_INTERACTIVE();
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
            go.AddComponent<UnityEngine.Rendering.SortingGroup>();
            go.AddComponent<DHPhysics>().placementLayers = 1 << PhysicsLayer.L_FLOOR();
            Dollhouse.Start.Build.Sprite(Dollhouse.Start.Build.Child(go, "Sprite"), name, 100, 100, SpriteLayer.Interactive);
            go.AddComponent<DHSprites>();
            go.AddComponent<DHDraggableObject>();
            go.AddComponent<DHIdentifier>().ID = id;
            return go;
        }

        static GameObject Particle()
        {
            return StandIn.Host.Prefab("Sparkles", go => go.AddComponent<ParticleSystem>());
        }

        // The heart bar at the camera's top right corner: a heart button, and a bar of seven hearts that slides in.
        static void BuildHeartBar()
        {
            // As a child of the game camera, the bar follows the view.
            GameObject bar = Dollhouse.Start.Build.Child(GameCamera.gameObject, "HeartsBar");
            SpriteRenderer button = Clickable(Dollhouse.Start.Build.Child(bar, "Button", -0.6f, -1.4f), "HeartButton", 100, 1f).GetComponent<SpriteRenderer>();
            SpriteRenderer slider = Dollhouse.Start.Build.Sprite(Dollhouse.Start.Build.Child(bar, "Bar", 4f, -2.4f), "HeartBar", 400, 80, SpriteLayer.Interactive, 20);
            DHHeartsUI ui = bar.AddComponent<DHHeartsUI>();
            // No DHESpriteAnimation is added here; the code expects one to be on bar once
            // DHHeartsUI is added. Its two frames are the plain and the glowing heart button.
            DHESpriteAnimation animation = bar.GetComponent<DHESpriteAnimation>();
            animation.spriteRenderer = button;
            animation.sprites = new[] { Art.Sprite("HeartButton"), Art.Sprite("HeartButtonGlow", 100, 100) };
            ui.boundsRenderer = slider;
            ui.showOffset = 2f;
            // There is one heart per heart needed for a gift. x = -1.8 + i × 0.6, so seven hearts
            // run from -1.8 to 1.8, centred on the bar. They sort at 21, above the bar's 20, and
            // all start hidden.
            ui.Hearts = new SpriteRenderer[DHHeartsUI.heartsRequiredForGift];
            for (int i = 0; i < ui.Hearts.Length; i++)
            {
                ui.Hearts[i] = Dollhouse.Start.Build.Sprite(Dollhouse.Start.Build.Child(slider.gameObject, "Heart" + i, -1.8f + i * 0.6f, 0f), "BarHeart", 50, 50, SpriteLayer.Interactive, 21);
                ui.Hearts[i].enabled = false;
            }
        }

        /// <summary>
        /// When image is true, the sprite shares the node's name; null means no image.
        /// </summary>
        static RectTransform UI(GameObject parent, string name, float x, float y, float width, float height, bool image)
        {
            return Dollhouse.Start.Build.Ui(parent, name, x, y, width, height, image ? name : null);
        }

        // The gift screen: its bubbles are made from the UI gift prefab, a button with an image, and stand side by side.
        static void BuildGiftSystem(GameObject canvas)
        {
            // Three 200-wide bubbles with 40 spacing take 3 × 200 + 2 × 40 = 680, which fits the
            // 800-wide row, centred.
            DHGiftSystem system = UI(canvas, "GiftSystem", 0, 0, 800, 300, false).gameObject.AddComponent<DHGiftSystem>();
            HorizontalLayoutGroup row = system.gameObject.AddComponent<HorizontalLayoutGroup>();
            row.spacing = 40;
            row.childAlignment = TextAnchor.MiddleCenter;
            system.UIGiftPrefab = StandIn.Host.Prefab("UIGift", go =>
            {
                go.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
                go.AddComponent<Image>().sprite = Art.Sprite("GiftBubble", 200, 200);
                go.AddComponent<LayoutElement>();
                DHInterfaceButton button = go.AddComponent<DHInterfaceButton>();
                button.buttonType = DHInterfaceButton.ButtonType.Gift;
                button.hideMoment = DHInterfaceButton.HideMoment.None;
                button.hideAtStart = false;
            });
        }

        // The daily reward panel: seven days (a heart on each of the first six, a gift on the seventh) and the collect button.
        static void BuildDayReward(GameObject canvas)
        {
            RectTransform panel = UI(canvas, "DayReward", 0, 0, 1000, 500, true);
            DHDayReward reward = panel.gameObject.AddComponent<DHDayReward>();
            reward.gifts = new DHDayReward.DayGift[7];
            for (int i = 0; i < 7; i++)
            {
                // x = -420 + i × 140 spans -420 to 420. With 120-wide days this leaves 20-unit
                // gaps, and the outer edges at ±480 stay inside the 1000-wide panel.
                RectTransform day = UI(panel.gameObject, "Day" + i, -420 + i * 140, 60, 120, 160, true);
                reward.gifts[i] = new DHDayReward.DayGift
                {
                    dayImage = day.GetComponent<Image>(),
                    thisDayImage = UI(day.gameObject, "ThisDay" + i, 0, 60, 100, 30, true).GetComponent<Image>(),
                    coverObject = UI(day.gameObject, "Cover" + i, 0, 0, 100, 100, true).gameObject,
                    prize = UI(day.gameObject, "Prize" + i, 0, 0, 80, 80, true).gameObject,
                    checkedObject = UI(day.gameObject, "Checked" + i, 0, 0, 80, 80, true).gameObject,
                    heartsCount = i < 6 ? 1 : 0,
                    item = new DHIdentifierHolder { ObjectID = i < 6 ? 0 : DayGiftId }
                };
                // Prize and check mark start hidden, while the cover and the today label start
                // shown.
                reward.gifts[i].prize.SetActive(false);
                reward.gifts[i].checkedObject.SetActive(false);
            }
            reward.collectButton = UI(panel.gameObject, "Collect", 0, -170, 240, 100, true).gameObject.AddComponent<Button>();
            // Collect calls the panel's GetDayReward.
            reward.collectButton.onClick.AddListener(reward.GetDayReward);
            reward.Day = Art.Sprite("Day");
            reward.Today = Art.Sprite("Today");
            reward.particle = Particle();
            reward.heart = StandIn.Host.Prefab("DayHeart", go =>
            {
                Dollhouse.Start.Build.Sprite(go, "Heart", 60, 60, SpriteLayer.Interactive);
                go.AddComponent<DHEDayHeart>();
            });
        }

        // An inventory of three slots holding the first three of its four objects.
        static void BuildInventory(GameObject kitchen)
        {
            GameObject inventory = Dollhouse.Start.Build.Child(kitchen, "Inventory", 4f, 5f);
            // Sizes here are world units, since the inventory is a world object. Three 1-unit
            // slots 1.2 apart (-1.2, 0, 1.2) fill the 3.6 width.
            RectTransform slots = UI(inventory, "Slots", 0, 0, 3.6f, 1.2f, false);
            for (int i = 0; i < 3; i++)
                UI(slots.gameObject, "Slot" + i, -1.2f + i * 1.2f, 0, 1f, 1f, false).gameObject.AddComponent<LayoutElement>();
            DHInventory items = inventory.AddComponent<DHInventory>();
            items.listContainer = slots;
            // The four items sit at x -1.5 to 1.5, one unit below the slots. The objects list is
            // filled as found, not created here.
            for (int i = 0; i < 4; i++)
                items.objects.Add(Dollhouse.Start.Build.Sprite(Dollhouse.Start.Build.Child(inventory, "Item" + i, -1.5f + i, -1f), "InventoryItem" + i, 80, 80, SpriteLayer.Interactive).gameObject);
        }

        // A list of five objects shown two a page, paged by its left and right arrows.
        static void BuildScrollableList(GameObject kitchen)
        {
            GameObject list = Dollhouse.Start.Build.Child(kitchen, "ScrollList", 5.5f, 6.5f);
            DHEScrollableObjectList scroll = list.AddComponent<DHEScrollableObjectList>();
            // Five items at two columns by one row make three pages, the last holding one item.
            // Columns are 1.2 apart, and the arrows sit at ±1.8.
            scroll.objectsParent = Dollhouse.Start.Build.Child(list, "Objects").transform;
            for (int i = 0; i < 5; i++)
                Dollhouse.Start.Build.Sprite(Dollhouse.Start.Build.Child(scroll.objectsParent.gameObject, "ListItem" + i), "ListItem" + i, 80, 80, SpriteLayer.Interactive);
            scroll.templates = new Transform[0];
            scroll.colsPerPage = 2;
            scroll.rowsPerPage = 1;
            scroll.colsDistance = 1.2f;
            scroll.leftButton = Clickable(Dollhouse.Start.Build.Child(list, "Left", -1.8f, 0), "ArrowLeft", 60, 0.6f).GetComponent<DHClickableObject>();
            scroll.rightButton = Clickable(Dollhouse.Start.Build.Child(list, "Right", 1.8f, 0), "ArrowRight", 60, 0.6f).GetComponent<DHClickableObject>();
        }
    }
}
