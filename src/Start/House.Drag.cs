// The house's draggables: a character, a sofa and a bed with their sockets, a shelf, a ball, a trash can, a
// hover area, and the bottom menu that every drag consults, with its character and delete buttons.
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
        /// HoverTag is the single hover tag that Draggable gives every draggable it builds, and it
        /// is also the tag of the DHHovering on the hover area in BuildFurniture, so the two match.
        /// TrashTag is the socket tag of the trash can's opening.
        /// </summary>
        public const string HoverTag = "Miscs\\HoverArea", TrashTag = "Miscs\\TrashCan";

        /// <summary>
        /// Every object built here is parented to the save hierarchy of the room named first in
        /// RoomNames. The girl this builds is kept in the shared Character field.
        /// </summary>
        static partial void AddDragAndDrop()
        {
            GameObject living = Rooms[RoomNames[0]].SaveHierarchy;
            BuildBottomMenu();
            Character = BuildCharacter(living, 4.5f, 2.01f);
            BuildFurniture(living);
        }

        /// <summary>
        /// Two overloads: this one wraps a free-form name such as HoverTag, while the next leaves
        /// it to SensitiveType.ToDefault to fill a tag from one of the default socket tags.
        /// </summary>
        static DHTagsDefinitions.SensitiveType Tag(string name)
        {
            return new DHTagsDefinitions.SensitiveType { name = name };
        }

        static DHTagsDefinitions.SensitiveType Tag(DHTagsDefinitions.DefaultSocketTags tag)
        {
            DHTagsDefinitions.SensitiveType type = new DHTagsDefinitions.SensitiveType();
            type.ToDefault(tag);
            return type;
        }

        // The bottom menu (its wall sprite) and, on the canvas, the buttons that open it on a group.
        static void BuildBottomMenu()
        {
            GameObject menu = Dollhouse.Start.Build.Root("BottomMenu");
            menu.AddComponent<BottomMenu>().wall = Art.Sprite("BottomMenuWall", 150, 150);

            // Both buttons sit at y 300 on the canvas, 120 units apart (x -560 and -440), each 100
            // wide. The select button picks a female teenager, the same body type and gender that
            // BuildCharacter gives the girl.
            DHSelectCharacterButton select = MenuButton("SelectTeenagerFemale", -560f).AddComponent<DHSelectCharacterButton>();
            select.characterType = CharacterBodyType.Teenager;
            select.characterGender = CharacterGender.Female;
            MenuButton("DeleteCharacter", -440f).AddComponent<DHDeleteCharacterButton>();
        }

        static GameObject MenuButton(string name, float x)
        {
            // The RectTransform is passed to the constructor so the cast two lines down holds.
            // SetParent with false keeps the anchored position relative to the canvas rather than
            // to the world. The Image sprite shares the button's name.
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(Canvas.transform, false);
            RectTransform rect = (RectTransform)go.transform;
            rect.anchoredPosition = new Vector2(x, 300f);
            rect.sizeDelta = new Vector2(100f, 100f);
            go.AddComponent<Image>().sprite = Art.Sprite(name);
            return go;
        }

        // A draggable: its Sprites (DHSprites), a trigger collider to grab and a non-trigger one to stand on.
        internal static DHDraggableObject Draggable(GameObject go, float width, float height, string sprite)
        {
            // The DHIdentifier gets no ID here, unlike the draggables of the house pool in
            // House.Hearts.cs, which set one.
            go.AddComponent<DHIdentifier>();
            go.AddComponent<Rigidbody2D>();
            Dollhouse.Start.Build.Box(go, width, height, PhysicsLayer.L_INTERACTIVE(), true);
            // The support box is 80% as wide as the object and 0.2 high. Its offset puts its
            // bottom edge at -height/2. For height 3 the offset is 0.1 - 1.5 = -1.4, so it spans
            // -1.5 to -1.3.
            BoxCollider2D support = go.AddComponent<BoxCollider2D>();
            support.size = new Vector2(width * 0.8f, 0.2f);
            support.offset = new Vector2(0f, 0.1f - height / 2);
            DHPhysics physics = go.AddComponent<DHPhysics>();
            // Each layer number becomes one bit of the mask, so these draggables may rest on the
            // floor or on a shelf. The house-pool draggables in House.Hearts.cs use the floor bit
            // only.
            physics.placementLayers = (1 << PhysicsLayer.L_FLOOR()) | (1 << PhysicsLayer.L_SHELF());
            GameObject sprites = Dollhouse.Start.Build.Child(go, "Sprites");
            sprites.AddComponent<DHSprites>();
            // Pixel size is world size times 100, truncated. For the girl, 1.2 × 3 gives 120 ×
            // 300; for the ball, 0.5 gives 50.
            Dollhouse.Start.Build.Sprite(Dollhouse.Start.Build.Child(sprites, "Body"), sprite, (int)(width * 100), (int)(height * 100), SpriteLayer.S_INTERACTIVE);
            DHDraggableObject draggable = go.AddComponent<DHDraggableObject>();
            // These are defaults: no socket tags, one HoverTag hover tag and the default drop
            // sound. BuildCharacter and BuildFurniture overwrite them afterwards.
            draggable.socketTags = new DHSocketTag[0];
            draggable.hoverTags = new[] { new DHHoverTag { hoverTag = Tag(HoverTag) } };
            draggable.dropSound = DHSoundManager.GeneralDropSoundClipsType.Default;
            return draggable;
        }

        static SpriteRenderer Part(GameObject parent, string name, float x, float y, int w = 30, int h = 10, bool on = true)
        {
            // The sprite asset has the same name as the child. Callers pass on = false for parts
            // that start hidden, such as the closed and laughing eyes and the tears.
            SpriteRenderer renderer = Dollhouse.Start.Build.Sprite(Dollhouse.Start.Build.Child(parent, name, x, y), name, w, h, SpriteLayer.S_INTERACTIVE, 1);
            renderer.enabled = on;
            return renderer;
        }

        static DHSocket Socket(GameObject parent, string name, DHTagsDefinitions.SensitiveType tag, float x, float y, float w, float h)
        {
            // The socket is a trigger box on the interactive layer, w by h world units at (x, y)
            // under parent. BuildFurniture ignores the result for the trash can and fetches the
            // child by name instead.
            GameObject go = Dollhouse.Start.Build.Child(parent, name, x, y);
            Dollhouse.Start.Build.Box(go, w, h, PhysicsLayer.L_INTERACTIVE(), true);
            DHSocket socket = go.AddComponent<DHSocket>();
            socket.socketTag = tag;
            return socket;
        }

        // A PlayMaker action that sends an FSM event when the draggable raises one of its events.
        static HutongGames.PlayMaker.Actions.EventListener Listener(DHDraggableObject draggable, string eventName, string fsmEvent)
        {
            // The FsmObject wraps the draggable itself, typed as DHDraggableObject. Its event
            // named eventName is turned into the FSM event fsmEvent.
            HutongGames.PlayMaker.FsmObject target = new HutongGames.PlayMaker.FsmObject { Value = draggable, ObjectType = typeof(DHDraggableObject) };
            return new HutongGames.PlayMaker.Actions.EventListener { targetObject = target, eventName = eventName, calledEvent = new HutongGames.PlayMaker.FsmEvent(fsmEvent), results = new[] { new HutongGames.PlayMaker.FsmVar { useVariable = true }, new HutongGames.PlayMaker.FsmVar { useVariable = true } } };
        }

        // A teenage girl standing on the floor: body, head, hair, eyes and face (DHEEmotions), the body
        // sockets, and her entry (sprites and outlines) in the character data holder.
        internal static GameObject BuildCharacter(GameObject parent, float x, float floorY)
        {
            GameObject go = Dollhouse.Start.Build.Child(parent, "Girl", x, floorY);
            // Draggable makes the 1.2 × 3 unit collider and a "GirlStand" body sprite. Both the
            // sprite and the support offset are then replaced below.
            DHDraggableObject draggable = Draggable(go, 1.2f, 3f, "GirlStand");
            // The sofa's SitArea and the bed's SleepArea sockets carry the same two default tags
            // as these. Each tag comes with the offset, and for sleeping the -90 angle, given
            // here.
            draggable.socketTags = new[] {
                new DHSocketTag(Tag(DHTagsDefinitions.DefaultSocketTags.CharSitArea), new Vector2(0f, -0.4f)),
                new DHSocketTag(Tag(DHTagsDefinitions.DefaultSocketTags.CharSleepAreaLeft), new Vector2(-1.5f, 0.1f), -90f) };
            // An empty array replaces the default HoverTag, so the girl carries no hover tag,
            // unlike the ball.
            draggable.hoverTags = new DHHoverTag[0];
            draggable.dropSound = DHSoundManager.GeneralDropSoundClipsType.Heavy;
            go.AddComponent<DHShareItem>().enabledSharing = true;
            DHECharacterController character = go.AddComponent<DHECharacterController>();
            character.bodyType = CharacterBodyType.Teenager;
            character.gender = CharacterGender.Female;

            GameObject sprites = go.transform.Find("Sprites").gameObject;
            DHECharacterController.CharacterVisualData visual = character.visualData = new DHECharacterController.CharacterVisualData();
            // At 100 pixels per unit, 120 × 300 px is 1.2 × 3 units, the girl's collider size.
            // Sitting is 1.2 × 2.2, the same sizes the sitting outline below uses.
            Sprite stand = FeetSprite("GirlStand", 120, 300), sit = FeetSprite("GirlSit", 120, 220);
            visual.bodyRenderer = sprites.transform.Find("Body").GetComponent<SpriteRenderer>();
            visual.bodyRenderer.sprite = stand;
            // The body sprite's pivot is at the feet, so the object's origin is her feet. The
            // second BoxCollider2D, the support box added by Draggable, moves to offset 0.1 and
            // spans 0 to 0.2 above the origin instead of straddling the -1.5 bottom it was given.
            go.GetComponents<BoxCollider2D>()[1].offset = new Vector2(0f, 0.1f);
            // Heights are measured up from the feet: head at 2.5, eyes at 2.55, hair layers at 2.7
            // and 2.8. The two hair sprites have the same sizes as the two hair renderers (90 × 40
            // and 90 × 20).
            visual.headRenderer = Part(sprites, "Head", 0f, 2.5f, 80, 80);
            visual.hairSprite = Art.Sprite("Hair", 90, 40);
            visual.hairSafeSprite = Art.Sprite("HairSafe", 90, 20);
            visual.hairRenderer = Part(sprites, "Hair", 0f, 2.8f, 90, 40);
            visual.hairRenderer2 = Part(sprites, "Hair2", 0f, 2.7f, 90, 20);
            // All three eye renderers share one spot; only the open eyes start enabled.
            GameObject eyes = Dollhouse.Start.Build.Child(sprites, "Eyes", 0f, 2.55f);
            visual.eyesOpenRenderer = Part(eyes, "EyesOpen", 0f, 0f);
            visual.eyesCloseRenderer = Part(eyes, "EyesClose", 0f, 0f, 30, 10, false);
            visual.eyesLaughRenderer = Part(eyes, "EyesLaugh", 0f, 0f, 30, 10, false);

            // The emotions UI node sits 1 unit above the face. The face's trigger collider starts
            // disabled. Positions and data start as empty collections, not null.
            GameObject face = Dollhouse.Start.Build.Child(sprites, "Emotions", 0f, 2.4f);
            GameObject nose = Dollhouse.Start.Build.Child(face, "Nose");
            GameObject mouth = Dollhouse.Start.Build.Child(face, "Mouth", 0f, -0.1f);
            GameObject ui = Dollhouse.Start.Build.Child(face, "EmotionsUI", 0f, 1f);
            DHEEmotions emotions = face.AddComponent<DHEEmotions>();
            emotions.noseRenderer = Part(nose, "NoseSprite", 0f, 0f, 10, 10);
            emotions.exterior = Part(mouth, "MouthExterior", 0f, 0f, 20, 8);
            emotions.interior = Part(mouth, "MouthInterior", 0f, 0f, 16, 6);
            emotions.eyebrowsRenderer = Part(face, "Eyebrows", 0f, 0.25f, 30, 5);
            emotions.cry = Part(face, "Cry", 0f, 0.1f, 30, 10, false);
            emotions.spriteCollider = face.AddComponent<BoxCollider2D>();
            emotions.spriteCollider.isTrigger = true;
            emotions.spriteCollider.enabled = false;
            emotions.emotionsObjects = new DHEEmotions.EmotionsObjects { objectUI = ui, postitions = new Transform[0] };
            emotions.datas = new List<DHEEmotions.EmotionData>();

            DHECharacterController.CharacterSocketData sockets = character.socketData = new DHECharacterController.CharacterSocketData();
            // Hands and gloves share the same spots, (±0.6, 1.5), each 0.3 square. The hat socket
            // (2.9) sits above the wig (2.75), and the mask and glasses overlap around the eyes.
            sockets.leftHand = Socket(sprites, "LeftHand", Tag(DHTagsDefinitions.DefaultSocketTags.CharLeftHand), -0.6f, 1.5f, 0.3f, 0.3f);
            sockets.rightHand = Socket(sprites, "RightHand", Tag(DHTagsDefinitions.DefaultSocketTags.CharRightHand), 0.6f, 1.5f, 0.3f, 0.3f);
            sockets.gloveLeft = Socket(sprites, "GloveLeft", Tag(DHTagsDefinitions.DefaultSocketTags.CharGloveLeft), -0.6f, 1.5f, 0.3f, 0.3f);
            sockets.gloveRight = Socket(sprites, "GloveRight", Tag(DHTagsDefinitions.DefaultSocketTags.CharGloveRight), 0.6f, 1.5f, 0.3f, 0.3f);
            sockets.hat = Socket(sprites, "Hat", Tag(DHTagsDefinitions.DefaultSocketTags.CharHat), 0f, 2.9f, 0.6f, 0.3f);
            sockets.wig = Socket(sprites, "Wig", Tag(DHTagsDefinitions.DefaultSocketTags.CharWig), 0f, 2.75f, 0.6f, 0.3f);
            sockets.mask = Socket(sprites, "Mask", Tag(DHTagsDefinitions.DefaultSocketTags.CharMask), 0f, 2.5f, 0.4f, 0.2f);
            sockets.glasses = Socket(sprites, "Glasses", Tag(DHTagsDefinitions.DefaultSocketTags.CharGlasses), 0f, 2.55f, 0.4f, 0.2f);
            sockets.neck = Socket(sprites, "Neck", Tag(DHTagsDefinitions.DefaultSocketTags.CharNeck), 0f, 2.1f, 0.4f, 0.2f);
            sockets.outfit = Socket(sprites, "Outfit", Tag(DHTagsDefinitions.DefaultSocketTags.CharOutfit), 0f, 1.5f, 0.8f, 1f);
            sockets.accesory = Socket(sprites, "Accessory", Tag(DHTagsDefinitions.DefaultSocketTags.CharAccessory), 0f, 1.8f, 0.4f, 0.3f);
            sockets.shoes = Socket(sprites, "Shoes", Tag(DHTagsDefinitions.DefaultSocketTags.CharShoes), 0f, 0.15f, 0.8f, 0.3f);
            // The mouth is not a DHSocket but a hover target: a trigger box with a DHHovering
            // whose tag is the default CharMouth hover tag.
            GameObject mouthArea = Dollhouse.Start.Build.Child(sprites, "MouthArea", 0f, 2.3f);
            Dollhouse.Start.Build.Box(mouthArea, 0.3f, 0.2f, PhysicsLayer.L_INTERACTIVE(), true);
            sockets.mouth = mouthArea.AddComponent<DHHovering>();
            sockets.mouth.hoverTag = Tag("DefaultHover\\CharMouth");

            // The holder is looked up among Game.managers. Nothing here handles its absence, so
            // without one holder is null and the Add below throws.
            DHECharacterDataHolder holder = (DHECharacterDataHolder)Game.managers.Find(m => m is DHECharacterDataHolder);
            // The entry is keyed by the girl's body type and gender. Worked through Outline, the
            // standing body spans (-0.6, 0) to (0.6, 3), matching the feet origin. The head box
            // spans 2.1 to 2.9 in both poses, and the sitting body reaches 2.2.
            holder.statesSprites.Add(new DHECharacterDataHolder.SpritesSave {
                charType = character.bodyType, charGender = character.gender, scale = 1f,
                standing = stand, sitting = sit,
                standingPoints = Outline(0f, 1.5f, 1.2f, 3f), standingPointsH = Outline(0f, 2.5f, 0.8f, 0.8f),
                sittingPoints = Outline(0f, 1.1f, 1.2f, 2.2f), sittingPointsH = Outline(0f, 2.5f, 0.8f, 0.8f) });
            return go;
        }

        // A blank sprite whose pivot is at its feet, so that the body keeps them where they are when it sits.
        static Sprite FeetSprite(string name, int width, int height)
        {
            // The pivot (0.5, 0) is the bottom centre. At 100 pixels per unit, 120 × 300 px gives
            // a 1.2 × 3 unit sprite.
            Sprite sprite = Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0f), 100f);
            sprite.name = name;
            return sprite;
        }

        static List<Vector2> Outline(float x, float y, float w, float h)
        {
            // Corners are returned counter-clockwise from bottom-left. Outline(0, 1.5, 1.2, 3)
            // gives (-0.6, 0), (0.6, 0), (0.6, 3), (-0.6, 3).
            return new List<Vector2> { new Vector2(x - w / 2, y - h / 2), new Vector2(x + w / 2, y - h / 2), new Vector2(x + w / 2, y + h / 2), new Vector2(x - w / 2, y + h / 2) };
        }

        // A sofa to sit on, a bed to sleep in, a shelf above the floor, a ball, a trash can and a hover area.
        static void BuildFurniture(GameObject living)
        {
            GameObject sofa = Dollhouse.Start.Build.Child(living, "Sofa", 8.5f, 2.5f);
            Dollhouse.Start.Build.Sprite(sofa, "Sofa", 300, 100, SpriteLayer.Background);
            DHSocket seat = Socket(sofa, "SitArea", Tag(DHTagsDefinitions.DefaultSocketTags.CharSitArea), 0f, 0.6f, 2.6f, 1.4f);
            // The sofa seat sets only the Y anchor flag, while the bed's sleep area below sets
            // both X and Y.
            seat.GoToAnchorY = true;

            GameObject bed = Dollhouse.Start.Build.Child(living, "Bed", 11.5f, 2.4f);
            Dollhouse.Start.Build.Sprite(bed, "Bed", 280, 80, SpriteLayer.Background);
            DHSocket sleep = Socket(bed, "SleepArea", Tag(DHTagsDefinitions.DefaultSocketTags.CharSleepAreaLeft), 0f, 0.6f, 2.8f, 1.2f);
            sleep.GoToAnchorX = sleep.GoToAnchorY = true;

            GameObject shelf = Dollhouse.Start.Build.Child(living, "Shelf", 8.5f, 5.5f);
            Dollhouse.Start.Build.Sprite(shelf, "Shelf", 250, 20, SpriteLayer.Background);
            // Unlike the sockets, the shelf box is solid and on L_SHELF. That layer is one of the
            // placement layers Draggable sets, so draggables can be placed on it.
            Dollhouse.Start.Build.Box(shelf, 2.5f, 0.2f, PhysicsLayer.L_SHELF(), false);
            shelf.AddComponent<UnityEngine.Rendering.SortingGroup>();
            shelf.AddComponent<DHPlacementCollider>();

            // The ball is 0.5 units square at y 2.26. Its socket tag is CharSitArea, the same
            // default tag the girl and the sofa seat use.
            DHDraggableObject ball = Draggable(Dollhouse.Start.Build.Child(living, "Ball", 6.5f, 2.26f), 0.5f, 0.5f, "Ball");
            ball.socketTags = new[] { new DHSocketTag(Tag(DHTagsDefinitions.DefaultSocketTags.CharSitArea), new Vector2(0f, 0.3f)) };
            ball.canBeDestroyed = true;
            ball.dropSound = DHSoundManager.GeneralDropSoundClipsType.Plastic;
            // Pointer down leads from Idle or Tapped to Held, and pointer up from Held or
            // OverHoverArea back to Idle. The listeners run only while their state is active. So a
            // hover enter moves Held to OverHoverArea, and a hover exit moves it back, only during
            // a drag. From Tapped only a pointer down leads on.
            HutongGames.PlayMaker.Fsm fsm = ball.gameObject.AddComponent<PlayMakerFSM>().Fsm;
            fsm.Name = "BallFsm";
            fsm.AddState("Idle");
            fsm.AddState("Tapped");
            fsm.AddState("Held", Listener(ball, "OnOverHoverEnter", "HoverEnter"));
            fsm.AddState("OverHoverArea", Listener(ball, "OnOverHoverExit", "HoverLeave"));
            fsm.AddTransition("Idle", "OnPointerTap", "Tapped");
            fsm.AddTransition("Idle", "OnPointerDown", "Held");
            fsm.AddTransition("Tapped", "OnPointerDown", "Held");
            fsm.AddTransition("Held", "OnPointerUp", "Idle");
            fsm.AddTransition("Held", "HoverEnter", "OverHoverArea");
            fsm.AddTransition("OverHoverArea", "HoverLeave", "Held");
            fsm.AddTransition("OverHoverArea", "OnPointerUp", "Idle");

            GameObject can = Dollhouse.Start.Build.Child(living, "TrashCan", 19.4f, 2.6f);
            Dollhouse.Start.Build.Sprite(can, "TrashCan", 80, 120, SpriteLayer.Background);
            // The opening covers the whole can, 0.8 × 1.2 units, which is 80 × 120 px at the
            // sprite scale used here. Its tag is TrashTag.
            Socket(can, "Opening", Tag(TrashTag), 0f, 0f, 0.8f, 1.2f);
            can.transform.Find("Opening").gameObject.AddComponent<DHETrash>().throwSound = Art.Clip("Throw", 0.5f);

            // The area is a 2 × 2 trigger at (11.5, 7.5). Its DHHovering tag is HoverTag, the one
            // Draggable gives by default, which is what raises the ball's hover events.
            GameObject hover = Dollhouse.Start.Build.Child(living, "HoverArea", 11.5f, 7.5f);
            Dollhouse.Start.Build.Sprite(hover, "HoverArea", 200, 200, SpriteLayer.Background);
            Dollhouse.Start.Build.Box(hover, 2f, 2f, PhysicsLayer.L_INTERACTIVE(), true);
            hover.AddComponent<DHHovering>().hoverTag = Tag(HoverTag);
        }
    }
}
