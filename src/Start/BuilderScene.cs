// Scene 2, "CharacterBuilder": where DHBuilderUI edits the shareable characters. The game manager with the managers
// that a character reads, the camera, the places of the selected and the other characters, and the builder's
// canvas: at the left a column of DHValuesEnumerators (a tap on a row's right end steps forward, on its left end
// back, in its middle selects the part for the joystick), at the right the buttons, at the top the name, at the
// bottom right the joystick. The character template is the house's character made as a prefab, standing still,
// whose outfit and shoes sockets put what they get in place.
using System.Collections.Generic;
using Dollhouse.Core;
using Dollhouse.Extensions;
using FastSerializer;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dollhouse.Start
{
    /// <summary>
    /// Nothing here becomes active until Build's final Wake call, so every component added under
    /// these inactive roots gets its Awake only after all of its fields, including the private ones
    /// filled through reflection, have been set.
    /// </summary>
    public static class BuilderScene
    {
        /// <summary>
        /// The selected character's place on the stage, which is also the height of the row of
        /// other characters; a Vector3 whose z is not used when the places are made.
        /// </summary>
        public static readonly Vector3 SelectedPosition = new Vector3(12f, 2.01f, 0f);
        /// <summary>
        /// The order matters twice: BuildCanvas hands rows[i] to the DHBuilderUI enumerator fields
        /// by index, and row i sits at y 220 - i * 38, so the 15 rows run from 220 down to -312.
        /// </summary>
        static readonly string[] Rows = { "Gender", "BodyType", "Hair", "HairColor", "Head", "Skin", "Eyes", "Makeup",
            "Eyebrows", "EyebrowsColor", "Nose", "Mouth", "Lips", "Clothes", "Shoes" };
        /// <summary>
        /// Matched by index to the actions array in BuildCanvas, and each name also names the
        /// button's GameObject and its sprite (name + "Button"), which is how "Save" is later
        /// found.
        /// </summary>
        static readonly string[] Buttons = { "New", "Save", "SaveAll", "Clone", "Delete", "Emotions", "Previous", "Next", "Exit" };

        public static void Build()
        {
            DHGameManager game = Dollhouse.Start.Build.Root("GameManager").AddComponent<DHGameManager>();
            // A non-empty DOLLHOUSE_GAME environment variable chooses the game name; when it is
            // unset or empty, HouseScene.GameName is used.
            string name = System.Environment.GetEnvironmentVariable("DOLLHOUSE_GAME");
            game.GameName = string.IsNullOrEmpty(name) ? HouseScene.GameName : name;
            game.gameType = DHGameManager.FrameworkPaths.SharedFolderType.mytown;
            game.gameCamera = HouseScene.BuildCamera();
            // The builder saves the characters itself (its Save buttons): the game's own load and save stay off here.
            game.enableSaving = game.enableSharing = false;
            DHCameraManager cameraManager = ScriptableObject.CreateInstance<DHCameraManager>();
            // A layer mask, not a layer index: one bit shifted by the layer number, so layer 8
            // would give 256.
            cameraManager.interactiveLayer = 1 << PhysicsLayer.L_INTERACTIVE();
            DHPoolManager pool = ScriptableObject.CreateInstance<DHPoolManager>();
            // Art.Clip makes each of these silent, mono, at 8000 samples a second, so 2 seconds is
            // 16000 samples.
            pool.sleepAudioGeneral = Art.Clip("Snore", 2f);
            pool.sleepAudioGirl = Art.Clip("SnoreGirl", 2f);
            // One room, the builder's stage, where the camera does not slide.
            DHGeneralGameManager general = ScriptableObject.CreateInstance<DHGeneralGameManager>();
            // The room's right limit is HouseScene.RoomWidth, so it is as wide as a house room.
            general.rooms = new[] { new DHGeneralGameManager.RoomInformations { RoomName = "CharacterBuilder", rightLimit = HouseScene.RoomWidth, DisableSliderInThisRoom = true } };
            // The start room is the same RoomInformations instance as the only entry of rooms.
            general.startRoom = general.rooms[0];
            game.managers = new List<ScriptableObject> { cameraManager, general,
                ScriptableObject.CreateInstance<DHSoundManager>(), pool, ScriptableObject.CreateInstance<DHECharacterDataHolder>() };
            // The house's character builders find the data holder through HouseScene.Game.
            HouseScene.Game = game;

            // Each of these roots stays inactive, like every Build.Root, until Wake.
            Dollhouse.Start.Build.Root("ResourcesContainer").AddComponent<ResourcesContainer>();
            Dollhouse.Start.Build.Root("EventSystem").AddComponent<EventSystem>();
            Dollhouse.Start.Build.Root("BottomMenu").AddComponent<BottomMenu>().wall = Art.Sprite("MenuWall", 200, 200);

            GameObject stage = Dollhouse.Start.Build.Root("Stage");
            // The 1600 x 1000 pixel background is 16 x 10 units at Art's 100 pixels a unit,
            // centred at x 12, the selected character's x.
            Dollhouse.Start.Build.Sprite(Dollhouse.Start.Build.Child(stage, "Background", 12f, 5f), "BuilderBackground", 1600, 1000, SpriteLayer.Background);
            GameObject selected = Dollhouse.Start.Build.Child(stage, "SelectedCharacter", SelectedPosition.x, SelectedPosition.y);
            // The other characters are placed 24 units to the right of the selected one, at the
            // same height.
            GameObject all = Dollhouse.Start.Build.Child(stage, "AllCharacters", 36f, SelectedPosition.y);

            // BuildCanvas runs after HouseScene.Game is set, because Template, called from inside
            // it, builds the house's character.
            BuildCanvas(selected.transform, all.transform);
            Dollhouse.Start.Build.Root("ArtResources").AddComponent<ArtResources>();
            // Every inactive root made above is activated here in the order it was made, and then
            // Build forgets them; a root made after this call would be left inactive.
            Dollhouse.Start.Build.Wake();
        }

        // The makeup layer on a character's head, which the builder colours.
        public static void AddMakeup(GameObject character)
        {
            // The character must already carry a DHECharacterController whose
            // visualData.headRenderer is set, or this line throws.
            GameObject head = character.GetComponent<DHECharacterController>().visualData.headRenderer.gameObject;
            // The makeup object is a sibling of the head, at the head's local position, so it lies
            // over the head without being its child.
            GameObject makeup = Dollhouse.Start.Build.Child(head.transform.parent.gameObject, "Makeup", head.transform.localPosition.x, head.transform.localPosition.y);
            // Sorting order 2 on S_INTERACTIVE, as the renderer of the controller's makeupRenderer
            // field.
            character.GetComponent<DHECharacterController>().visualData.makeupRenderer = Dollhouse.Start.Build.Sprite(makeup, "Makeup", 60, 30, SpriteLayer.S_INTERACTIVE, 2);
        }

        static void BuildCanvas(Transform selected, Transform all)
        {
            GameObject canvas = Dollhouse.Start.Build.Root("BuilderCanvas");
            canvas.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            // The full 1280 x 720 panel that hosts DHBuilderUI has no image, because its sprite
            // argument is null.
            GameObject go = Dollhouse.Start.Build.Ui(canvas, "BuilderUI", 0f, 0f, 1280f, 720f, null).gameObject;
            DHBuilderUI ui = go.AddComponent<DHBuilderUI>();
            Set(ui, "currentCharacter", 0);
            Set(ui, "selectedCharacterPosition", selected);
            Set(ui, "allCharactersPosition", all);
            // The same array is stored in the UI and given to the dropdown as its options, so
            // dropdown index i names originGames[i].
            string[] origins = { "com.dollhouse.house", "com.dollhouse.school" };
            Set(ui, "originGames", origins);
            Set(ui, "characterTemplate", Template());
            Set(ui, "controlSelected", new Color(1f, 0.9f, 0.4f));
            Set(ui, "controlUnselected", Color.white);
            Set(ui, "buttonColor", Color.white);
            Set(ui, "editedCharColor", new Color(1f, 0.6f, 0.6f));

            DHValuesEnumerator[] rows = new DHValuesEnumerator[Rows.Length];
            // The colour flag is true for five rows (HairColor, EyebrowsColor, Skin, Makeup and
            // Lips), the same five that get colour lists below; all other rows show text.
            for (int i = 0; i < rows.Length; i++)
                rows[i] = Enumerator(go, i, Rows[i], Rows[i].EndsWith("Color") || Rows[i] == "Skin" || Rows[i] == "Makeup" || Rows[i] == "Lips");
            // These assignments follow the index order of Rows; reordering either one without the
            // other gives the wrong enumerator to a field.
            ui.characterGenderEnumerator = rows[0];
            ui.characterTypeEnumerator = rows[1];
            ui.characterHairSpriteEnumerator = rows[2];
            ui.characterHairColorEnumerator = rows[3];
            ui.characterHeadSpriteEnumerator = rows[4];
            ui.characterSkinColorEnumerator = rows[5];
            ui.characterEyesSpriteEnumerator = rows[6];
            ui.characterMakeupColorEnumerator = rows[7];
            ui.characterEyebrowsSpriteEnumerator = rows[8];
            ui.characterEyebrowsHairColorEnumerator = rows[9];
            ui.characterNoseSpriteEnumerator = rows[10];
            ui.characterMouthSpriteEnumerator = rows[11];
            ui.characterLipsColorEnumerator = rows[12];
            ui.characterClothesEnumerator = rows[13];
            ui.characterShoesEnumerator = rows[14];

            // Each SpriteToChar holds its sprites in the order listed, at the pixel size given,
            // made by Art and shared by name.
            ui.hairSprites = new List<DHBuilderUI.SpriteToChar> { Sprites("Hair", 90, 40, "Hair"), Sprites("HairBraids", 90, 50, "HairBraids"), Sprites("HairBun", 90, 60, "HairBun") };
            ui.headSprites = new List<DHBuilderUI.SpriteToChar> { Sprites("Head", 80, 80, "Head"), Sprites("HeadOval", 70, 90, "HeadOval") };
            ui.eyesSprites = new List<DHBuilderUI.SpriteToChar> { Sprites("EyesOpen", 30, 10, "EyesOpen"), Sprites("EyesRound", 30, 12, "EyesRound"), Sprites("EyesAlmond", 30, 8, "EyesAlmond") };
            ui.closedEye = Art.Sprite("EyesClose", 30, 10);
            // Each eyebrow set holds three sprites (angry, normal, sad), and each mouth set below
            // holds six, each expression with and without lips.
            ui.eyebrowsSprites = new List<DHBuilderUI.SpriteToChar> { Sprites("Eyebrows", 30, 5, "EyebrowsAngry", "EyebrowsNormal", "EyebrowsSad"),
                Sprites("EyebrowsThick", 30, 8, "EyebrowsThick-angry", "EyebrowsThick-normal", "EyebrowsThick-sad") };
            ui.noseSprites = new List<DHBuilderUI.SpriteToChar> { Sprites("NoseSprite", 10, 10, "NoseSprite"), Sprites("NoseRound", 12, 12, "NoseRound") };
            ui.mouthSprites = new List<DHBuilderUI.SpriteToChar> {
                Sprites("Mouth", 20, 8, "Mouth-laugh", "Mouth-laughLips", "Mouth-sad", "Mouth-sadLips", "Mouth-smile", "Mouth-smileLips"),
                Sprites("MouthWide", 26, 8, "MouthWide-laugh", "MouthWide-laughLips", "MouthWide-sad", "MouthWide-sadLips", "MouthWide-smile", "MouthWide-smileLips") };
            // Each colour list has three entries, and every list begins with white.
            ui.hairColors = new List<Color> { Color.white, new Color(0.4f, 0.25f, 0.1f), new Color(0.9f, 0.8f, 0.3f) };
            ui.skinColors = new List<Color> { Color.white, new Color(1f, 0.85f, 0.7f), new Color(0.6f, 0.4f, 0.3f) };
            ui.makeupColors = new List<Color> { Color.white, new Color(1f, 0.6f, 0.7f), new Color(0.6f, 0.7f, 1f) };
            ui.eyebrowsHairColors = new List<Color> { Color.white, new Color(0.3f, 0.2f, 0.1f), Color.black };
            ui.lipsColors = new List<Color> { Color.white, Color.red, new Color(1f, 0.5f, 0.6f) };
            ui.clothes = new List<DHEClothItem> { Cloth("Cloth_Dress"), Cloth("Cloth_Overalls") };
            ui.shoes = new List<DHEShoes> { Shoes("Shoes_Sneakers"), Shoes("Shoes_Boots") };

            // The buttons, at the right from the top down, and the sit toggle below them.
            UnityAction[] actions = { ui.CreateCharacter, ui.SaveCharacter, ui.SaveCharacters, ui.ToggleClonePanel, ui.ToggleDeletePanel,
                ui.OpenEmotions, () => ui.SelectNextAvailableCharacter(-1), () => ui.SelectNextAvailableCharacter(1), ui.SaveAndExit };
            // With 50 units between rows, the nine buttons go from y 220 down to -180 at x 560.
            for (int i = 0; i < Buttons.Length; i++)
                Button(go, Buttons[i], 560f, 220f - i * 50f, actions[i]);
            // Find relies on the loop above having named a child "Save"; renaming that entry in
            // Buttons makes this line throw.
            Set(ui, "butSave", go.transform.Find("Save").GetComponent<Button>());
            // The toggle takes the next slot below the buttons: 220 - 9 * 50 = -230.
            Toggle sit = Dollhouse.Start.Build.Ui(go, "Sit", 560f, 220f - Buttons.Length * 50f, 120f, 44f, "Sit").gameObject.AddComponent<Toggle>();
            sit.onValueChanged.AddListener(ui.Sit);

            InputField nameInput = Input(go, "Name", 0f, 230f);
            // The edited text itself is discarded; only the RenameCharacter call is made.
            nameInput.onEndEdit.AddListener(text => ui.RenameCharacter());
            Set(ui, "nameInput", nameInput);
            Dropdown origin = Dollhouse.Start.Build.Ui(go, "Origin", 260f, 230f, 200f, 44f, "Dropdown").gameObject.AddComponent<Dropdown>();
            origin.AddOptions(new List<string>(origins));
            // The chosen index is discarded, in the same way, when ChangeOriginGame is called.
            origin.onValueChanged.AddListener(value => ui.ChangeOriginGame());
            Set(ui, "originDropdown", origin);
            Set(ui, "loadedText", Label(go, "Loaded", -200f, 280f));
            Set(ui, "unsavedText", Label(go, "Unsaved", 200f, 280f));
            // The console's text is a label inside its own 600 x 80 panel, not a direct child of
            // the builder panel.
            Set(ui, "txtConsole", Label(Dollhouse.Start.Build.Ui(go, "Console", 0f, -300f, 600f, 80f, "Console").gameObject, "Text", 0f, 0f));
            Text loading = Label(go, "Loading", 0f, 0f);
            loading.text = "Loading...";
            // The UI is given the label's GameObject, not the Text component.
            Set(ui, "goLoading", loading.gameObject);

            // The clone panel asks for the new name; the delete panel asks to confirm.
            GameObject clone = Dollhouse.Start.Build.Ui(go, "ClonePanel", 0f, 100f, 400f, 160f, "Panel").gameObject;
            Set(ui, "goCloneChar", clone);
            Set(ui, "saveAsNameInput", Input(clone, "CloneName", 0f, 30f));
            Button(clone, "CloneConfirm", 0f, -40f, ui.CloneCharacter);
            GameObject delete = Dollhouse.Start.Build.Ui(go, "DeletePanel", 0f, 100f, 400f, 160f, "Panel").gameObject;
            Set(ui, "goDeletePanel", delete);
            // Cancel calls ToggleDeletePanel, the same action as the Delete button, so the same
            // toggle both opens and closes the panel.
            Button(delete, "DeleteConfirm", -100f, -40f, ui.DeleteCharacter);
            Button(delete, "DeleteCancel", 100f, -40f, ui.ToggleDeletePanel);
            // Button returns the component it made, so the prefab button can be stored as a field
            // too.
            Set(ui, "btnDeletePrefab", Button(delete, "DeletePrefab", 0f, 30f, ui.PrefabCharacter));

            // The character list, and the template of its items.
            GameObject list = Dollhouse.Start.Build.Ui(go, "CharacterList", 0f, 0f, 500f, 500f, "Panel").gameObject;
            Set(ui, "charListPanel", list);
            Set(ui, "charListParent", list.transform);
            // The list item template is 480 x 40, with four labels and three 20-unit swatches, all
            // at its centre; the UI gets the template's transform.
            Set(ui, "templCharListItem", StandIn.Host.Prefab("CharacterListItem", item =>
            {
                RectTransform rect = item.AddComponent<RectTransform>();
                rect.sizeDelta = new Vector2(480f, 40f);
                item.AddComponent<Image>().sprite = Art.Sprite("ListItem", 480, 40);
                item.AddComponent<Button>();
                foreach (string text in new[] { "Name", "Gender", "Age", "Origin" })
                    Label(item, text, 0f, 0f);
                foreach (string image in new[] { "Skin", "Hair", "Lips" })
                    Dollhouse.Start.Build.Ui(item, image, 0f, 0f, 20f, 20f, "Swatch");
            }).transform);

            RectTransform joystick = Dollhouse.Start.Build.Ui(go, "Joystick", 400f, -250f, 200f, 200f, "JoystickBase");
            ui.joystick = joystick.gameObject.AddComponent<DHJoystick>();
            ui.joystick.joystick = Dollhouse.Start.Build.Ui(joystick.gameObject, "Knob", 0f, 0f, 80f, 80f, "JoystickKnob");
        }

        // The house's character as the builder's prefab, with her makeup layer; she stands still, and her outfit and
        // shoes sockets put what they get in place.
        static DHECharacterController Template()
        {
            // The controller is read from the prefab root's first child, so the character has to
            // be the first object made under root.
            GameObject prefab = StandIn.Host.Prefab("CharacterTemplate", root =>
            {
                GameObject girl = HouseScene.BuildCharacter(root, 0f, 0f);
                HouseItems.AddCharacterParts(girl);
                AddMakeup(girl);
                // As a kinematic body she is not moved by gravity or collisions.
                girl.GetComponent<Rigidbody2D>().isKinematic = true;
                DHECharacterController.CharacterSocketData sockets = girl.GetComponent<DHECharacterController>().socketData;
                // This chained assignment sets all four anchor flags to true.
                sockets.outfit.GoToAnchorX = sockets.outfit.GoToAnchorY = sockets.shoes.GoToAnchorX = sockets.shoes.GoToAnchorY = true;
            });
            return prefab.transform.GetChild(0).GetComponent<DHECharacterController>();
        }

        // An outfit for teenagers: folded as a draggable, worn standing or sitting.
        static DHEClothItem Cloth(string name)
        {
            // The clothes prefab needs the Sprites/Body children that HouseScene.Draggable makes,
            // or the Find calls below return null.
            return StandIn.Host.Prefab(name, go =>
            {
                DHDraggableObject draggable = HouseScene.Draggable(go, 0.8f, 0.4f, name + "Folded");
                draggable.socketTags = new[] { SocketTag(DHTagsDefinitions.DefaultSocketTags.CharOutfit) };
                GameObject sprites = go.transform.Find("Sprites").gameObject;
                DHEClothing cloth = go.AddComponent<DHEClothing>();
                cloth.folded = sprites.transform.Find("Body").gameObject;
                // The standing (80 x 120) and sitting (80 x 90) sprites are both made inactive by
                // Worn, above the cloth at y 1.5.
                cloth.adultSet = new DHEClothing.StateObjects(Worn(sprites, name + "Standing", 80, 120), Worn(sprites, name + "Sitting", 80, 90));
                cloth.childSet = new DHEClothing.StateObjects();
                cloth.babySet = new DHEClothing.StateObjects();
                // Only teenagers of both genders can wear it, and both genders share the adult
                // set; the child and baby sets stay empty.
                cloth.charCompatible = new List<DHEClothing.ClothCompatibility> {
                    new DHEClothing.ClothCompatibility(CharacterBodyType.Teenager, CharacterGender.Male, cloth.adultSet),
                    new DHEClothing.ClothCompatibility(CharacterBodyType.Teenager, CharacterGender.Female, cloth.adultSet) };
            }).GetComponent<DHEClothItem>();
        }

        /// <summary>
        /// Returns the new object already inactive.
        /// </summary>
        static GameObject Worn(GameObject sprites, string name, int width, int height)
        {
            GameObject go = Dollhouse.Start.Build.Child(sprites, name, 0f, 1.5f);
            Dollhouse.Start.Build.Sprite(go, name, width, height, SpriteLayer.S_INTERACTIVE, 1);
            go.SetActive(false);
            return go;
        }

        static DHEShoes Shoes(string name)
        {
            return StandIn.Host.Prefab(name, go =>
            {
                DHDraggableObject draggable = HouseScene.Draggable(go, 0.5f, 0.2f, name);
                draggable.socketTags = new[] { SocketTag(DHTagsDefinitions.DefaultSocketTags.CharShoes) };
                DHEShoes shoes = go.AddComponent<DHEShoes>();
                // The left shoe reuses the draggable's body sprite, and only the right shoe gets a
                // new 25 x 20 renderer, 0.1 units to the right.
                shoes.shoesStates.LeftRenderer = go.transform.Find("Sprites/Body").GetComponent<SpriteRenderer>();
                shoes.shoesStates.RightRenderer = Dollhouse.Start.Build.Sprite(Dollhouse.Start.Build.Child(go.transform.Find("Sprites").gameObject, "Right", 0.1f, 0f), name + "Right", 25, 20, SpriteLayer.S_INTERACTIVE, 1);
            }).GetComponent<DHEShoes>();
        }

        /// <summary>
        /// A socket tag of the default type for that tag, with a zero offset.
        /// </summary>
        static DHSocketTag SocketTag(DHTagsDefinitions.DefaultSocketTags tag)
        {
            DHTagsDefinitions.SensitiveType type = new DHTagsDefinitions.SensitiveType();
            type.ToDefault(tag);
            return new DHSocketTag(type, Vector2.zero);
        }

        static DHBuilderUI.SpriteToChar Sprites(string name, int width, int height, params string[] sprites)
        {
            DHBuilderUI.SpriteToChar set = new DHBuilderUI.SpriteToChar { name = name, sprite = new List<Sprite>() };
            // Every set made here fits teenage girls and boys alike.
            set.compatibleChars = new List<DHBuilderUI.SpriteToChar.CharCompatibility> {
                new DHBuilderUI.SpriteToChar.CharCompatibility { gender = CharacterGender.Female, type = CharacterBodyType.Teenager },
                new DHBuilderUI.SpriteToChar.CharCompatibility { gender = CharacterGender.Male, type = CharacterBodyType.Teenager } };
            foreach (string sprite in sprites)
                set.sprite.Add(Art.Sprite(sprite, width, height));
            return set;
        }

        // A row of the left column: the enumerator's background, and its value (a text, or a colour swatch).
        static DHValuesEnumerator Enumerator(GameObject parent, int row, string name, bool color)
        {
            // The rows stack at x -500, 38 units apart from y 220, each 240 x 36.
            RectTransform rect = Dollhouse.Start.Build.Ui(parent, name, -500f, 220f - row * 38f, 240f, 36f, "EnumeratorBackground");
            DHValuesEnumerator values = rect.gameObject.AddComponent<DHValuesEnumerator>();
            // The Image is cast to Graphic so both branches of the conditional share one type;
            // colour rows show a 60 x 30 swatch, the others a text label.
            values.targetObject = color ? (Graphic)Dollhouse.Start.Build.Ui(rect.gameObject, "Value", 0f, 0f, 60f, 30f, "ColorSwatch").GetComponent<Image>() : Label(rect.gameObject, "Value", 0f, 0f);
            return values;
        }

        static Button Button(GameObject parent, string name, float x, float y, UnityAction action)
        {
            // Each button is 120 x 44, and its sprite name is its name with "Button" added.
            Button button = Dollhouse.Start.Build.Ui(parent, name, x, y, 120f, 44f, name + "Button").gameObject.AddComponent<Button>();
            button.onClick.AddListener(action);
            return button;
        }

        static InputField Input(GameObject parent, string name, float x, float y)
        {
            InputField input = Dollhouse.Start.Build.Ui(parent, name, x, y, 300f, 44f, "InputField").gameObject.AddComponent<InputField>();
            // The field's own text is a label child, so typed text shows inside the 300 x 44 box.
            input.textComponent = Label(input.gameObject, "Text", 0f, 0f);
            return input;
        }

        static Text Label(GameObject parent, string name, float x, float y)
        {
            Text text = Dollhouse.Start.Build.Ui(parent, name, x, y, 220f, 30f, null).gameObject.AddComponent<Text>();
            // Labels take no raycasts, so a label lying on a button, an enumerator or a list item
            // does not catch the taps meant for it.
            text.raycastTarget = false;
            return text;
        }

        // DHBuilderUI keeps most of its scene references in [SerializeField] private fields, as the editor fills them.
        static void Set(DHBuilderUI ui, string field, object value)
        {
            // GetField returns null for a misspelled or public field name, and then SetValue
            // throws; the value must also fit the field's type.
            typeof(DHBuilderUI).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(ui, value);
        }
    }
}
