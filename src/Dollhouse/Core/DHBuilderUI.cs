/*
 * Runs the character builder screen. It collects every character controller in the scene and shows
 * one at a time at a fixed spot. Value enumerators, a joystick, text inputs and buttons change
 * that character's looks, name, origin, outfit and pose. Each enumerator's indexChanged event maps
 * an index to a sprite, colour or prefab on the current character and flags it as edited, and
 * LoadCharacter pushes a stored character's values back into the enumerators. The characters list
 * and editedlist are kept index-aligned, with currentCharacter pointing into both. Saving,
 * cloning, importing and deleting go through DHSharing, and status text appears in a console that
 * hides itself on a timer.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Dollhouse.Extensions;
using System.IO;
using UnityEngine.SceneManagement;

namespace Dollhouse.Core
{
    /// Class responsible for control all UI from the character builder
    [RequireComponent(typeof(RectTransform))]  
	[FastSerializer.IgnoreFastSerialize]
    public class DHBuilderUI : DHMonoBehaviour 
	{
		/// <summary>
		/// When true, a gender or body type change also calls UpdateAll. LoadCharacter clears it
		/// while applying those two values, so the filtered lists are rebuilt once, after both are
		/// set.
		/// </summary>
		private bool updateall;
		public DHValuesEnumerator characterGenderEnumerator;
		/// <summary>
		/// Filled from Enum.GetNames in Start. The handler casts the enumerator index straight back
		/// to CharacterGender, so it relies on the enum values running 0, 1, 2 and so on in name
		/// order.
		/// </summary>
		string[] CharacterGenders;

        public DHValuesEnumerator characterTypeEnumerator;
		string[] CharacterBodyTypes;

		[Space(20)]
        public DHValuesEnumerator characterHairSpriteEnumerator;
		/// <summary>
		/// The full hair catalogue, with each entry tagged by the gender and body type pairs it
		/// fits.
		/// </summary>
		public List<SpriteToChar> hairSprites;
        /// <summary>
        /// The subset of hairSprites that UpdateAll keeps for the current gender and body type. The
        /// hair enumerator's index and its Lenght both refer to this filtered list, not to
        /// hairSprites.
        /// </summary>
        private List<SpriteToChar> hairSpritesList;

        [Space(20)]
        public DHValuesEnumerator characterHeadSpriteEnumerator;
        public List<SpriteToChar> headSprites;
        private List<SpriteToChar> headSpritesList;

        [Space(20)]
		public DHValuesEnumerator characterHairColorEnumerator;
		public List<Color> hairColors;

        [Space(20)]
		public DHValuesEnumerator characterSkinColorEnumerator;
		public List<Color> skinColors;

        [Space(20)]
        public DHValuesEnumerator characterEyesSpriteEnumerator;
        public List<SpriteToChar> eyesSprites;
        private List<SpriteToChar> eyesSpritesList;
		/// <summary>
		/// Put on the closed-eye renderer whenever an eye set is chosen, so every eye set shares
		/// the same closed sprite.
		/// </summary>
		public Sprite closedEye;

		[Space(20)]
		public DHValuesEnumerator characterMakeupColorEnumerator;
		public List<Color> makeupColors;

        [Space(20)]
        public DHValuesEnumerator characterEyebrowsSpriteEnumerator;
        public List<SpriteToChar> eyebrowsSprites;
        private List<SpriteToChar> eyebrowsSpritesList;

        [Space(20)]
        public DHValuesEnumerator characterEyebrowsHairColorEnumerator;
        public List<Color> eyebrowsHairColors;

        [Space(20)]
        public DHValuesEnumerator characterNoseSpriteEnumerator;
        public List<SpriteToChar> noseSprites;
        private List<SpriteToChar> noseSpritesList;

        [Space(20)]
        public DHValuesEnumerator characterMouthSpriteEnumerator;
        public List<SpriteToChar> mouthSprites;
        private List<SpriteToChar> mouthSpritesList;

        [Space(20)]
		public DHValuesEnumerator characterLipsColorEnumerator;
		public List<Color> lipsColors;

        [Space(20)]
		public DHValuesEnumerator characterClothesEnumerator;
		/// <summary>
		/// Cloth prefabs. Each one needs a DHEClothing component, because GetClothesForTheCharacter
		/// reads its compatibility list.
		/// </summary>
		public List<DHEClothItem> clothes;
        /// <summary>
        /// Clothes compatible with the current character, rebuilt by UpdateAll and indexed by the
        /// clothes enumerator.
        /// </summary>
        private List<DHEClothItem> clothesList;

        [Space(20)]
        public DHValuesEnumerator characterShoesEnumerator;
        /// <summary>
        /// Shoes are not filtered by character, so the shoes enumerator indexes this list directly.
        /// </summary>
        public List<DHEShoes> shoes;
        /// <summary>
        /// The character being edited. Inside LoadCharacter it briefly refers to a temporary
        /// inactive copy before switching to the stored instance.
        /// </summary>
        DHECharacterController character;
		/// <summary>
		/// Emotion component found under the current character. The eyebrow, nose, mouth and lips
		/// handlers write to it.
		/// </summary>
		DHEEmotions emotions;

        [Space(20)]
        public DHJoystick joystick;
        private bool characterListLoaded;

        #region New Loading System
        [Space(20)]
        [Header("---------------- NEW LOADING SYSTEM")]
        [SerializeField]
        Transform selectedCharacterPosition;
        [SerializeField]
        Transform allCharactersPosition;
        [SerializeField]
        List<DHECharacterController> characters;
        [SerializeField]
        List<CharListItem> charlist;
        /// <summary>
        /// One flag per entry of characters, at the same index. It is set by MarkEdited, cleared by
        /// MarkUnedited, and appended or removed together with characters.
        /// </summary>
        [SerializeField]
        List<bool> editedlist;
        /// <summary>
        /// True while LoadCharacter replays stored values through the handlers. MarkEdited returns
        /// early while it is set, so loading does not flag a character as edited.
        /// </summary>
        [SerializeField] bool isCharacterLoading;
        /// <summary>
        /// Index into characters and editedlist. It stays -1 until a character is loaded, and
        /// LoadCharacter moves it into range if it points outside the list.
        /// </summary>
        [SerializeField]
        int currentCharacter = -1;
        [Space(20)]
        [SerializeField] bool loadCharacters = true;
        /// <summary>
        /// Origin names, in the same order as the entries of originDropdown. The dropdown value is
        /// used as an index into this array.
        /// </summary>
        [SerializeField] string[] originGames;
        [SerializeField]
        DHECharacterController characterTemplate;
        [Space(20)]
        [SerializeField] InputField nameInput;
        [SerializeField] Dropdown originDropdown;
        [SerializeField] Color controlSelected;
        [SerializeField] Color controlUnselected;
        [SerializeField] GameObject goLoading;
        [SerializeField] GameObject goDeletePanel;
        [SerializeField] GameObject goCloneChar;
        [SerializeField] Button btnDeletePrefab;
        [Space(20)]
        [SerializeField] Text txtConsole;
        [SerializeField] Text loadedText;
        [SerializeField] Text unsavedText;
        [SerializeField] Sprite defaultClothesSprite;
        [SerializeField] Sprite defaultShoesSprite;
        [SerializeField] Transform templCharListItem;
        [SerializeField] GameObject charListPanel;
        [SerializeField] Transform charListParent;
        [SerializeField] InputField saveAsNameInput;
        [SerializeField] Button butSave;
        [SerializeField] Color buttonColor;
        [SerializeField] Color editedCharColor;
        /// <summary>
        /// Seconds left before the console panel hides. ShowConsoleMessage adds to it and Update
        /// counts it down.
        /// </summary>
        float messageTimer = 0;
        /// <summary>
        /// When false, the clothes and shoes handlers return at once. LoadCharacter uses this to
        /// move the clothes enumerator without replacing the outfit.
        /// </summary>
        bool updateauto = true;
        /// <summary>
        /// Scales each joystick delta before DragJoystick clamps the offset.
        /// </summary>
        public float moveSpeed = 1;
        #endregion

        /// <summary>
        /// Sets the character's gender from an enumerator index and shows the enum name without its
        /// prefix. It then recomputes the drag and support colliders and the visibility size,
        /// because these depend on gender.
        /// </summary>
        void CharacterGenderEnumeratorChanged(int index, Graphic comp)
		{
            if (!character) return;
			var text = comp as Text;
            // The split uses at most two parts on the first underscore, so a name such as A_B_C
            // shows B_C. A name with no underscore is shown whole.
            string[] array = CharacterGenders[index].Split(new char[] { '_' }, 2);
            if (text)
				text.text = array.Length > 1 ? array[1] : array[0]; 
			character.gender = (CharacterGender)index;
			character.GetObject<DHDraggableObject>().Physics.UpdateDragCollider (true, true);
			character.GetObject<DHDraggableObject> ().Physics.UpdateSupportCollider ();
			character.UpdateVisibilitySize ();
			// UpdateAll refilters every sprite and cloth list for the new gender, so the hair,
			// eyes and other choices shrink to matching items.
			if (updateall)
				UpdateAll ();
            MarkEdited();
		}

		/// <summary>
		/// Same steps as the gender handler, but for body type. The label shows the raw enum name
		/// without splitting it.
		/// </summary>
		void CharacterTypeEnumeratorChanged(int index, Graphic comp)
		{
            if (!character) return;
			var text = comp as Text;
			if(text)
				text.text = CharacterBodyTypes[index]; 
			character.bodyType = (CharacterBodyType)index;
			character.GetObject<DHDraggableObject>().Physics.UpdateDragCollider (true, true);
			character.GetObject<DHDraggableObject> ().Physics.UpdateSupportCollider ();
			character.UpdateVisibilitySize ();
			if (updateall)
				UpdateAll ();
            MarkEdited();
        } 
		
		/// <summary>
		/// Uses only sprite[0] of the chosen hair entry. It writes both the renderer and
		/// visualData.hairSprite, because LoadCharacter later finds the stored hair by hairSprite's
		/// name.
		/// </summary>
		void CharacterHairSpriteEnumeratorChanged(int index, Graphic comp)
		{
            if (character == null) return;
            var text = comp as Text;
            // If no hair fits this gender and body type, the filtered list is empty. The label is
            // cleared and the character keeps its current hair.
            if (hairSpritesList.Count == 0)
            {
                if(text) text.text = string.Empty;
                return;
            }
			character.visualData.hairRenderer.sprite = hairSpritesList[index].sprite[0];
            character.visualData.hairSprite = hairSpritesList[index].sprite[0];
            if (text)
                text.text = "Hair:"+hairSpritesList[index].name;
            MarkEdited();
        }

        /// <summary>
        /// Uses only sprite[0] of the filtered head entry. LoadCharacter reads the choice back from
        /// the head renderer's sprite name.
        /// </summary>
        void CharacterHeadSpriteEnumeratorChanged(int index, Graphic comp)
        {
            if (character == null) return;
            var text = comp as Text;
            if (headSpritesList.Count == 0)
            {
                if (text) text.text = string.Empty;
                return;
            }
            character.visualData.headRenderer.sprite = headSpritesList[index].sprite[0];
            if (text)
                text.text = "Head:" + headSpritesList[index].name;
            MarkEdited();
        }

        /// <summary>
        /// Colour lists are not filtered per character, so the index goes straight into hairColors.
        /// An empty list only resets the swatch to white.
        /// </summary>
        void CharacterHairColorEnumeratorChanged(int index, Graphic comp)
		{
            if (character == null) return;
            var image = comp as Image;
            if (hairColors.Count == 0)
            {
                if(image) image.color = Color.white;
                return;
            }
			character.visualData.hairRenderer.color = hairColors[index];
			if(image)
				image.color = hairColors[index];
            MarkEdited();
        } 
		
		/// <summary>
		/// Skin colour is written to both the head and the body renderer. LoadCharacter reads it
		/// back from the body renderer only.
		/// </summary>
		void CharacterSkinColorEnumeratorChanged(int index, Graphic comp)
		{
            if (character == null) return;
            var image = comp as Image;
            if (skinColors.Count == 0)
            {
                if (image) image.color = Color.white;
                return;
            }
			character.visualData.headRenderer.color = skinColors[index];
			character.visualData.bodyRenderer.color = skinColors[index];
			if(image)
				image.color = skinColors[index];
            MarkEdited();
        } 
		
		/// <summary>
		/// Sets the open-eye sprite from entry 0 and always resets the closed-eye sprite to the
		/// shared closedEye.
		/// </summary>
		void CharacterEyesSpriteEnumeratorChanged(int index, Graphic comp)
		{
            if (character == null) return;
            var text = comp as Text;
            if (eyesSpritesList.Count == 0)
            {
                if (text) text.text = string.Empty;
                return;
            }
			character.visualData.eyesCloseRenderer.sprite = closedEye;
			character.visualData.eyesOpenRenderer.sprite = eyesSpritesList[index].sprite[0];
            if (text)
                text.text = "Eyes:" + eyesSpritesList[index].name;
            MarkEdited();
        }

		void CharacterMakeupColorEnumeratorChanged(int index, Graphic comp)
		{
            if (character == null) return;
            var image = comp as Image;
            if (makeupColors.Count == 0)
            {
                if (image) image.color = Color.white;
                return;
            }
			character.visualData.makeupRenderer.color = makeupColors[index];
			if(image)
				image.color = makeupColors[index];
            MarkEdited();
        }

        /// <summary>
        /// An eyebrow entry needs at least three sprites, in the order angry, normal, sad. Its name
        /// is stored as eyebrowsSpriteSetID, which LoadCharacter matches to restore the selection.
        /// </summary>
        void CharacterEyebrowsSpriteEnumeratorChanged(int index, Graphic comp)
        {
            if (character == null) return;
            var text = comp as Text;
            if (eyebrowsSpritesList.Count == 0)
            {
                if (text) text.text = string.Empty;
                return;
            }
            emotions.eyebrowsSpriteSetID = eyebrowsSpritesList[index].name;
            emotions.angryEyebrow = eyebrowsSpritesList[index].sprite[0];
            emotions.normalEyebrow = eyebrowsSpritesList[index].sprite[1];
            emotions.sadEyebrow = eyebrowsSpritesList[index].sprite[2];
            emotions.UpdateFace(-1);
            if (text)
                text.text = "Eyebrows:" + eyebrowsSpritesList[index].name;
            MarkEdited();
        }

        /// <summary>
        /// Tints the single eyebrow renderer on the emotions component.
        /// </summary>
        void CharacterEyebrowsColorEnumeratorChanged(int index, Graphic comp)
        {
            if (character == null) return;
            var image = comp as Image;
            if (eyebrowsHairColors.Count == 0)
            {
                if (image) image.color = Color.white;
                return;
            }
            emotions.eyebrowsRenderer.color = eyebrowsHairColors[index];
            if (image)
                image.color = eyebrowsHairColors[index];
            MarkEdited();
        }

        /// <summary>
        /// Uses sprite[0] of the filtered nose entry. LoadCharacter matches it again by the nose
        /// renderer's sprite name.
        /// </summary>
        void CharacterNoseSpriteEnumeratorChanged(int index, Graphic comp)
        {
            if (character == null) return;
            var text = comp as Text;
            if (noseSpritesList.Count == 0)
            {
                if (text) text.text = string.Empty;
                return;
            }
            emotions.noseRenderer.sprite = noseSpritesList[index].sprite[0];
            if (text)
                text.text = "Nose:" + noseSpritesList[index].name;
            MarkEdited();
        }

        /// <summary>
        /// Rebuilds the emotion mouth data from the chosen entry. Sprites are read in pairs,
        /// interior first and exterior second. For example, six sprites give three emotions built
        /// from (0,1), (2,3) and (4,5), so an entry needs an even count.
        /// </summary>
        void CharacterMouthSpriteEnumeratorChanged(int index, Graphic comp)
        {
            if (character == null) return;
            var text = comp as Text;
            if (mouthSpritesList.Count == 0)
            {
                if (text) text.text = string.Empty;
                return;
            }
            emotions.mouthSpriteSetID = mouthSpritesList[index].name;
            // A new list replaces the old one, so mouth data from the previous set never stays
            // behind.
            emotions.datas = new List<DHEEmotions.EmotionData>();
            for (int n = 0; n < mouthSpritesList[index].sprite.Count; n+=2)
            {
                DHEEmotions.EmotionData data = new DHEEmotions.EmotionData();
                data.interior = mouthSpritesList[index].sprite[n];
                data.exterior = mouthSpritesList[index].sprite[n + 1];
                emotions.datas.Add(data);
            }
            emotions.UpdateFace(-1);
            if (text)
                text.text = "Mouth:" + mouthSpritesList[index].name;
            MarkEdited();
        }

        /// <summary>
        /// The colour goes on the emotion exterior renderer and into originalLipsColor.
        /// LoadCharacter reads the exterior colour back to find the palette index.
        /// </summary>
        void CharacterLipsColorEnumeratorChanged(int index, Graphic comp)
		{
            if (character == null) return;
            var image = comp as Image;
            if (lipsColors.Count == 0)
            {
                if (image) image.color = Color.white;
                return;
            }
			//lips
			emotions.exterior.color = lipsColors[index];
			character.visualData.originalLipsColor = lipsColors[index];
			if(image)
				image.color = lipsColors[index];
            MarkEdited();
        }

        /// <summary>
        /// Returns each cloth whose DHEClothing lists at least one compatibility entry that accepts
        /// the current character. It stops checking a cloth after the first match, so a cloth is
        /// added at most once.
        /// </summary>
        public List<DHEClothItem> GetClothesForTheCharacter()
		{
            List<DHEClothItem> sprites = new List<DHEClothItem>();
			foreach (DHEClothItem c in clothes)
			{
				var item = c.GetComponent<DHEClothing>();
				foreach (var cc in item.charCompatible)
				{
					if (cc.IsCompatibleWithCharacter(character))
					{
						sprites.Add(c);
						break;
					}
				}
			}
			return sprites;
		}

        /// <summary>
        /// Replaces the whole outfit with a fresh copy of the chosen cloth. It then checks for any
        /// sprite renderer without a sprite and reports it in the console.
        /// </summary>
        void CharacterClothesEnumeratorChanged(int index, Graphic comp)
        {
            print("<b>CHANGED</b>");
            if (!updateauto || character == null) return;
            var text = comp as Text;
            if (clothesList.Count == 0)
            {
                if (text) text.text = string.Empty;
                return;
            }
            // Every draggable object under the outfit socket is destroyed first, so only one
            // outfit stays attached.
            var oldcloths = character.socketData.outfit.GetComponentsInChildren<DHDraggableObject>();
            foreach (var i in oldcloths)
                Destroy(i.gameObject);
            DHDraggableObject cloth = Instantiate(clothesList[index]).GetComponent<DHDraggableObject>();
            // The scale is reset to one before the socket receives the copy, so the cloth is not
            // placed at the prefab's own scale.
            cloth.transform.localScale = Vector3.one; 
			character.socketData.outfit.Receive(cloth);
			// As with genders, the label drops everything up to the first underscore of the prefab
			// name.
			string[] array = clothesList[index].name.Split(new char[] { '_' }, 2);
            if (text)
				text.text = array.Length > 1 ? array[1] : array[0];
			// Passing true includes inactive children, so renderers that are hidden for now are
			// checked as well.
			var sprites = character.socketData.outfit.transform.GetComponentsInChildren<SpriteRenderer>(true);
            for(int I = 0; I < sprites.Length; I++)
            {
                if (!sprites[I].sprite) ShowConsoleMessage("sprite not found for", sprites[I].name, clothesList[index].name);
            }
            MarkEdited();
        }

        /// <summary>
        /// Same replace-then-check flow as the clothes handler, but on the shoes socket and the
        /// unfiltered shoes list.
        /// </summary>
        void CharacterShoesEnumeratorChanged(int index, Graphic comp)
        {
            if (!updateauto || character == null) return;
            var text = comp as Text;
            if (shoes.Count == 0)
            {
                if (text) text.text = string.Empty;
                return;
            }
            var otruecloths = character.socketData.shoes.GetComponentsInChildren<DHDraggableObject>();
            foreach (var i in otruecloths)
                Destroy(i.gameObject);
            DHDraggableObject cloth = Instantiate(shoes[index]).GetComponent<DHDraggableObject>();
            print(cloth + " " + character.socketData.shoes);
            cloth.transform.localScale = Vector3.one;
            character.socketData.shoes.Receive(cloth);
			string[] array = shoes[index].name.Split(new char[] { '_' }, 2);
            if (text)
				text.text = array.Length > 1 ? array[1] : array[0]; 
			var sprites = character.socketData.shoes.transform.GetComponentsInChildren<SpriteRenderer>(true);
            for(int I = 0; I < sprites.Length; I++)
            {
                if (!sprites[I].sprite) ShowConsoleMessage("sprite not found for", sprites[I].name, shoes[index].name);
            }
            MarkEdited();
        }
        /// <summary>
        /// Keeps an entry only if one of its compatibility records matches both the current gender
        /// and the current body type. An entry with an empty compatibleChars list is never kept.
        /// </summary>
        public List<SpriteToChar> GetSpritesForCurrentCharacter(List<SpriteToChar> spriteToChar)
        {
            List<SpriteToChar> sprites = new List<SpriteToChar>();
            foreach (var c in spriteToChar)
            {
                bool found = false;
                foreach(var f in c.compatibleChars)
                {
                    if(f.gender == character.gender && f.type == character.bodyType)
                    {
                        found = true;
                        break;
                    }
                }
                if (found) sprites.Add(c);
            }
            return sprites;
        }

        public void SaveAndExit()
        {
            SceneManager.LoadScene("framework");
        }

        public void SaveToDocuments()
        {
            if (MonoSingleton<DHGameManager>.Instance.SharedFolder != null)
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "gameData.zip");
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

		DHOffset lastOffset;
        /// <summary>
        /// Moves the selected part by the joystick delta while keeping its total offset within 0.4
        /// units of its start. For example, with offset (0.3,0,0) and delta (0.2,0,0), the new
        /// offset (0.5,0,0) is cut to length 0.4, so the part moves only 0.1.
        /// </summary>
        void DragJoystick(Vector3 delta)
        {
            if (lastOffset == null) return;
			delta *= moveSpeed ;
			Vector3 newOffset = lastOffset.offset + delta;
			float mag = newOffset.magnitude;
			if (mag > 0.4f)
				mag = 0.4f;
            // The clamp keeps the direction of the new offset and shortens only its length. The
            // delta is recomputed so that the offset and the transform move by the same amount.
            delta = newOffset.normalized * mag - lastOffset.offset;
            lastOffset.offset += delta;
            lastOffset.transform.position += delta;
        }

        DHValuesEnumerator last;
        /// <summary>
        /// Highlights the chosen enumerator, restores the previous one's colour, and picks the
        /// DHOffset that the joystick will move. If the part has no DHOffset yet, one is added. For
        /// any enumerator not listed here, lastOffset stays null and DragJoystick does nothing.
        /// </summary>
        void Selected(DHValuesEnumerator values)
        {
            if(last != null)
            {
                last.GetComponent<Image>().color = controlUnselected;
            }
            last = values;
            last.GetComponent<Image>().color = controlSelected;
            lastOffset = null;
            if (values == characterHairSpriteEnumerator)
            {
                var offset = character.visualData.hairRenderer.GetComponent<DHOffset>();
                if (offset == null) offset = character.visualData.hairRenderer.gameObject.AddComponent<DHOffset>();
                lastOffset = character.visualData.hairRenderer.GetComponent<DHOffset>();
            }
            if (values == characterEyesSpriteEnumerator)
            {
                // Eyes and mouth are moved through their parent transform, so every renderer under
                // that parent moves together.
                var offset = character.visualData.eyesCloseRenderer.transform.parent.GetComponent<DHOffset>();
                if (offset == null) offset = character.visualData.eyesCloseRenderer.transform.parent.gameObject.AddComponent<DHOffset>();
                lastOffset = offset;
            }
            if (values == characterEyebrowsSpriteEnumerator)
            {
                var offset = emotions.eyebrowsRenderer.GetComponent<DHOffset>();
                if (offset == null) offset = emotions.eyebrowsRenderer.gameObject.AddComponent<DHOffset>();
                lastOffset = offset;
            }
            if (values == characterMouthSpriteEnumerator)
            {
                var offset = emotions.interior.transform.parent.GetComponent<DHOffset>();
                if (offset == null) offset = emotions.interior.transform.parent.gameObject.AddComponent<DHOffset>();
                lastOffset = offset;
            }
            if (values == characterNoseSpriteEnumerator)
            {
                var offset = emotions.noseRenderer.transform.GetComponent<DHOffset>();
                if (offset == null) offset = emotions.noseRenderer.transform.gameObject.AddComponent<DHOffset>();
                lastOffset = offset;
            }
            if (values == characterHeadSpriteEnumerator)
            {
                var offset = character.visualData.headRenderer.GetComponent<DHOffset>();
                if (offset == null) offset = character.visualData.headRenderer.gameObject.AddComponent<DHOffset>();
                lastOffset = offset;
            }
        }
        /// <summary>
        /// Waits until the sharing service, a non-empty shared folder and the sprite serializer all
        /// exist. It then loads serializer entries and resources, loads the sharable objects, and
        /// wires the enumerator and joystick events.
        /// </summary>
        IEnumerator Start()
        {
			// Checked once per frame. The code below assumes these singletons are present, so it
			// must not run earlier.
			while (DHSharing.Instance == null || string.IsNullOrEmpty(MonoSingleton<DHGameManager>.Instance.SharedFolder) 
                || FastSerializer.SpriteSerializer.Instance == null)
                yield return null;
            FastSerializer.SpriteSerializer.Instance.LoadEntrys();
            FastSerializer.ResourcesContainer.Instance.Load();
            var chars = DHSharing.Instance.LoadSharableObjects(true);
            foreach(var item in chars)
            {
                item.ForceUpdatePositions();
                print(item);
            }
			CharacterGenders = Enum.GetNames(typeof(CharacterGender));
			characterGenderEnumerator.indexChanged += CharacterGenderEnumeratorChanged;
			// Lenght sets how many indices the gender enumerator can step through, one per enum
			// name.
			characterGenderEnumerator.Lenght = (uint)CharacterGenders.Length;

			CharacterBodyTypes = Enum.GetNames(typeof(CharacterBodyType));
			characterTypeEnumerator.indexChanged += CharacterTypeEnumeratorChanged;
			characterTypeEnumerator.Lenght = (uint)CharacterBodyTypes.Length;
            
            characterHairSpriteEnumerator.indexChanged += CharacterHairSpriteEnumeratorChanged;
            characterHeadSpriteEnumerator.indexChanged += CharacterHeadSpriteEnumeratorChanged;
            characterHairColorEnumerator.indexChanged += CharacterHairColorEnumeratorChanged;
			characterSkinColorEnumerator.indexChanged += CharacterSkinColorEnumeratorChanged;
            characterMakeupColorEnumerator.indexChanged += CharacterMakeupColorEnumeratorChanged;
			characterEyesSpriteEnumerator.indexChanged += CharacterEyesSpriteEnumeratorChanged;
            characterEyebrowsSpriteEnumerator.indexChanged += CharacterEyebrowsSpriteEnumeratorChanged;
            characterEyebrowsHairColorEnumerator.indexChanged += CharacterEyebrowsColorEnumeratorChanged;
            characterMouthSpriteEnumerator.indexChanged += CharacterMouthSpriteEnumeratorChanged;
            characterNoseSpriteEnumerator.indexChanged += CharacterNoseSpriteEnumeratorChanged;
            characterLipsColorEnumerator.indexChanged += CharacterLipsColorEnumeratorChanged;
            characterClothesEnumerator.indexChanged += CharacterClothesEnumeratorChanged;
            characterShoesEnumerator.indexChanged += CharacterShoesEnumeratorChanged;

            // Only these six enumerators report selection, which matches the parts that Selected
            // can attach a DHOffset to.
            characterHairSpriteEnumerator.selected += Selected;
            characterEyesSpriteEnumerator.selected += Selected;
            characterMouthSpriteEnumerator.selected += Selected;
            characterNoseSpriteEnumerator.selected += Selected;
            characterEyebrowsSpriteEnumerator.selected += Selected;
            characterHeadSpriteEnumerator.selected += Selected;
            joystick.dragged += DragJoystick;
        }

        /// <summary>
        /// Refilters every per-character sprite list and the clothes list for the current gender
        /// and body type, then sets each enumerator's Lenght. Colour lists and shoes keep their
        /// full counts.
        /// </summary>
        void UpdateAll()
        {
			hairSpritesList = GetSpritesForCurrentCharacter(hairSprites);
            characterHairSpriteEnumerator.Lenght = (uint)hairSpritesList.Count;

            headSpritesList = GetSpritesForCurrentCharacter(headSprites);
            characterHeadSpriteEnumerator.Lenght = (uint)headSpritesList.Count;

            characterHairColorEnumerator.Lenght = (uint)hairColors.Count;

			characterSkinColorEnumerator.Lenght = (uint)skinColors.Count;

            characterMakeupColorEnumerator.Lenght = (uint)makeupColors.Count;

            eyesSpritesList = GetSpritesForCurrentCharacter(eyesSprites);
			characterEyesSpriteEnumerator.Lenght = (uint)eyesSpritesList.Count;

            eyebrowsSpritesList = GetSpritesForCurrentCharacter(eyebrowsSprites);
            characterEyebrowsSpriteEnumerator.Lenght = (uint)eyebrowsSpritesList.Count;
            
            characterEyebrowsHairColorEnumerator.Lenght = (uint)eyebrowsHairColors.Count;

            noseSpritesList = GetSpritesForCurrentCharacter(noseSprites);
            characterNoseSpriteEnumerator.Lenght = (uint)noseSpritesList.Count;

            mouthSpritesList = GetSpritesForCurrentCharacter(mouthSprites);
            characterMouthSpriteEnumerator.Lenght = (uint)mouthSpritesList.Count;

            characterLipsColorEnumerator.Lenght = (uint)lipsColors.Count;

            clothesList = GetClothesForTheCharacter();
            characterClothesEnumerator.Lenght = (uint)clothesList.Count;

			characterShoesEnumerator.Lenght = (uint)shoes.Count;
        }

        /// <summary>
        /// Starting the loader in Awake lets it run alongside the Start coroutine; neither
        /// coroutine waits for the other.
        /// </summary>
        void Awake()
        {
            StartCoroutine(SetupLoader());
        }

        /// <summary>
        /// Shows the loading panel, waits half a second, collects every character controller in the
        /// scene, and parks them under allCharactersPosition. It then builds the edited flags and
        /// loads the first character unless loadCharacters is off.
        /// </summary>
        IEnumerator SetupLoader()
        {
            //prevent freeze bug while spawning character
            yield return new WaitForEndOfFrame();
            CharListShow(false);
            goLoading.SetActive(true);
            saveAsNameInput.transform.parent.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f);
            // FindObjectsOfType returns only active objects, so a character that is disabled at
            // this point is not collected.
            var cc = (DHECharacterController[])FindObjectsOfType(typeof(DHECharacterController));
            yield return cc;
            characters = new List<DHECharacterController>(cc);
            editedlist = new List<bool>();
            // Passing false to SetParent keeps local values, so each character is placed relative
            // to allCharactersPosition. Each one also gets an unedited flag at the matching index.
            for (int n=0; n<characters.Count; n++)
            {
                characters[n].transform.SetParent(allCharactersPosition, false);
                editedlist.Add(false);
            }
            goLoading.SetActive(false);
            UpdateLoadedCharactersAmount();
            UpdateEditedUnedited();
            if (!loadCharacters)
                yield break;
            LoadCharacter();
        }

        /// <summary>
        /// Copies one character's name, gender, body type, colours and origin into the list row
        /// with the same index. The edited tint (red for edited) is applied only when checkEdited
        /// is set, because editedlist lines up with characters only.
        /// </summary>
        void CharListItemRefresh(List<DHECharacterController> cc, int index, bool checkEdited = true)
        {
            charlist[index].name.text = cc[index].name;
            charlist[index].gender.text = cc[index].gender.ToString();
            charlist[index].age.text = cc[index].bodyType.ToString();
            charlist[index].skin.color = cc[index].visualData.bodyRenderer.color;
            charlist[index].hair.color = cc[index].visualData.hairRenderer.color;
            charlist[index].lips.color = cc[index].GetComponentInChildren<DHEEmotions>().exterior.color;
            // Shows the part after the first dot of originGame, and the whole string if it has no
            // dot. For a.b.c it shows only b.
            string[] array = cc[index].originGame.Split(new char[] { '.'});
            charlist[index].origin.text = array.Length > 1 ? array[1] : array[0];
            if(checkEdited)
                charlist[index].t.GetComponent<Image>().color = (!editedlist[index]) ? Color.white : Color.red;
        }

        /// <summary>
        /// Copies the row index into a local variable before the lambda captures it, so each row's
        /// button selects its own character.
        /// </summary>
        void CharlistItemAdd()
        {
            int num = charlist.Count;
            charlist.Add(new CharListItem(Instantiate(templCharListItem, charListParent)));
            charlist[num].t.gameObject.GetComponent<Button>().onClick.AddListener(() => { SelectCharacter(num); });
        }

        /// <summary>
        /// Clears all rows. When showing, it adds one row per loaded character and fills it, then
        /// sets the panel's visibility.
        /// </summary>
        public void CharListShow(bool show)
        {
            foreach (Transform n in charListParent)
                Destroy(n.gameObject);
            charlist = new List<CharListItem>();
            if (show)
            {
                for(int n=0; n<characters.Count; n++)
                {
                    CharlistItemAdd();
                    CharListItemRefresh(characters, n);
                }
            }
            charListPanel.SetActive(show);
        }

        /// <summary>
        /// Lists every character prefab found in Resources under prefabDirectory. Rows whose name
        /// matches an already loaded character are hidden, and cantimport counts the rows left
        /// visible.
        /// </summary>
        public void CharImportShow(bool show)
        {
            foreach (Transform n in charListParent)
                Destroy(n.gameObject);
            charlist = new List<CharListItem>();
            int cantimport = 0;
            if (show)
            {
                List<DHECharacterController> cc = new List<DHECharacterController>(Resources.LoadAll<DHECharacterController>(prefabDirectory));
                for (int n = 0; n < cc.Count; n++)
                {
                    bool import = true;
                    CharImportAdd(cc[n]);
                    // checkEdited is false because these rows index the prefab list, not
                    // editedlist.
                    CharListItemRefresh(cc, n, checkEdited:false);
                    //check if object exists
                    for (int c = 0; c < characters.Count; c++)
                    {
                        if (characters[c].name == cc[n].name)
                        {
                            import = false;
                            break;
                        }
                    }
                    if (import)
                        cantimport++;
                    else
                        charlist[n].t.gameObject.SetActive(false);
                }
            }
            // If showing finds nothing to import, only a console message appears and the panel is
            // not turned on.
            if (show && cantimport == 0)
                ShowConsoleMessage("<color=red>Nothing to import!</color>");
            else
                charListPanel.SetActive(show);
        }

        /// <summary>
        /// The row's button copies that prefab in under its own name through SaveCharacterAs.
        /// </summary>
        void CharImportAdd(DHECharacterController cc)
        {
            int num = charlist.Count;
            charlist.Add(new CharListItem(Instantiate(templCharListItem, charListParent)));
            charlist[num].t.gameObject.GetComponent<Button>().onClick.AddListener(() => { SaveCharacterAs(cc, cc.name); });
        }

        /// <summary>
        /// Creates a new scene character from a source character or prefab. It gives the copy new
        /// IDs, appends it to characters with an edited flag, selects it, and registers it in the
        /// sharable list at the bundle path.
        /// </summary>
        void SaveCharacterAs(DHECharacterController newChar, string newName)
        {
            saveAsNameInput.transform.parent.gameObject.SetActive(false);
            // The copy is parented under allCharactersPosition, like the characters collected by
            // SetupLoader.
            DHECharacterController saveChar = Instantiate(newChar, allCharactersPosition);
            saveChar.name = newName;
            saveChar.addToMenu = false;
            SetIDsForSavedCharacter(saveChar.gameObject);
            characters.Add(saveChar);
            // The new character starts as edited, so SaveCharacters includes it until it has been
            // saved.
            editedlist.Add(true);
            UpdateLoadedCharactersAmount();
            // The new character is the last entry, so selecting Count - 1 loads it at once.
            SelectCharacter(characters.Count - 1);
            DHSharing.Instance.AddObjectsToSharableList(DHSharing.Instance.BundlePath, new List<DHShareItem> { saveChar.GetComponent<DHShareItem>() });
            ShowConsoleMessage("<color=orange>New character created:</color> ", null, saveChar.name);
        }

        /// <summary>
        /// Saves only the current character. It switches to the standing pose, stamps currentGame
        /// with Time.time, has DHSharing write temporary file data, then calls Move on each result.
        /// </summary>
        public void SaveCharacter()
        {
            List<DHShareItem> save = new List<DHShareItem>();
            character.ChangeToStanding();
            var item = character.gameObject.GetComponent<DHShareItem>();
            item.shareInformations.currentGame = Time.time.ToString();
            save.Add(item);
            List<DHSharing.TempFileData> data = new List<DHSharing.TempFileData>();
            DHSharing.Instance.SaveSharableObjects(ref data, false, save);
            foreach(var d in data)
            {
                d.Move();
            }
            ShowConsoleMessage("<color=#00ff00>is saved.</color>", name: character.name);
            MarkUnedited(currentCharacter);
		}

        /// <summary>
        /// Saves the edited characters.
        /// </summary>
        public void SaveCharacters()
        {
            // Same save steps as SaveCharacter, but for every flagged character at once. The flags
            // are cleared in the loop before the files are written, and charnum ends up equal to
            // save.Count.
            int charnum = 0;
            List<DHShareItem> save = new List<DHShareItem>();
            for(int n=0; n<characters.Count; n++)
            {
                if (!editedlist[n]) continue;
                characters[n].ChangeToStanding();
                var item = characters[n].gameObject.GetComponent<DHShareItem>();
                item.shareInformations.currentGame = Time.time.ToString();
                save.Add(item);
                charnum++;
                MarkUnedited(n);
            }
            if (save.Count == 0)
            {
                ShowConsoleMessage("<color=#ff0000>No edited characters found to save.</color>");
                return;
            }
            List<DHSharing.TempFileData> data = new List<DHSharing.TempFileData>();
            DHSharing.Instance.SaveSharableObjects(ref data, false, save);
            foreach (var d in data)
            {
                d.Move();
            }
            ShowConsoleMessage("<color=#00ff00>character(s) saved.</color>", charnum.ToString());
        }

        /// <summary>
        /// Gives every transform of the new character, inactive ones and the root included, an
        /// identifier of a random base plus its position in the hierarchy. Any DHShareItem gets the
        /// same number as its objectID. The sum uses C#'s default unchecked arithmetic, so it wraps
        /// around near int.MaxValue.
        /// </summary>
        void SetIDsForSavedCharacter(GameObject characterSave)
        {
            var b = characterSave.transform.GetComponentsInChildren<Transform>(true);
            var lenght = b.Length;
            int IDn = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
            for (var i = 0; i < lenght; i++)
            {
                var identifier = DHUtilities.GetIdentifier(b[i]);
                if (identifier == null)
                    identifier = b[i].gameObject.AddComponent<DHIdentifier>();
                identifier.ID = IDn + i;
                var shareItem = b[i].GetComponent<DHShareItem>();
                if (shareItem != null)
                    shareItem.shareInformations.objectID = IDn + i;
            }
            // Only the Collider2D components on the root object are switched on; those on children
            // are left as they are.
            var col = characterSave.GetComponents<Collider2D>();
            foreach (var c in col) c.enabled = true;
        }

        public void PrefabCharacter()
        {
        }

        /// <summary>
        /// Builds a name from the template's gender and body type. It counts the loaded names that
        /// already contain it, then creates the character through SaveCharacterAs. For example, if
        /// two names contain the base name, amount becomes 3 and " 3" is appended.
        /// </summary>
        public void CreateCharacter()
        {
            if (characterTemplate == null)
            {
                ShowConsoleMessage("<color=red>Character template not found!</color>");
                return;
            }
            string name = "New " + characterTemplate.gender.ToString() + " " + characterTemplate.bodyType.ToString();
            int amount = 1;
            for (int n=0; n< characters.Count; n++)
            {
                if (characters[n].name.Contains(name))
                    amount++;
            }
            if (amount > 1)
                name = name + " " + amount;
            SaveCharacterAs(characterTemplate, name);
        }

        /// <summary>
        /// Moves the outgoing character back to its local origin, loads the one at index, and
        /// closes the character list.
        /// </summary>
        public void SelectCharacter(int index)
        {
            if (character)
                character.transform.localPosition = Vector3.zero; 
            currentCharacter = index;
            LoadCharacter();
            CharListShow(false);
        }

        /// <summary>
        /// Steps currentCharacter by dir and wraps at both ends. For example, with 3 characters, -1
        /// becomes 2 and 3 becomes 0. It reports whether the entry it lands on is not null.
        /// </summary>
        bool SelectNextCharacter(int dir)
        {
            if (characters == null || characters.Count == 0) return false;
            currentCharacter += dir;
            if (currentCharacter < 0) currentCharacter = characters.Count - 1;
            if (currentCharacter >= characters.Count) currentCharacter = 0;
            return characters[currentCharacter] != null;
        }

        /// <summary>
        /// Skips null entries for up to 99 steps. If none is found, it falls back to index 0 before
        /// loading.
        /// </summary>
        public void SelectNextAvailableCharacter(int dir)
        {
            if (character == null) return;
            character.transform.localPosition = Vector3.zero;
            int tryout = 0;
            while (!SelectNextCharacter(dir))
            {
                tryout += 1;
                if (tryout >= 99)
                {
                    currentCharacter = 0;
                    break;
                }
            }
            LoadCharacter();
        }

        /// <summary>
        /// Shows the character at currentCharacter in the editor and sets every enumerator to match
        /// its stored values. isCharacterLoading is set during this, so MarkEdited does nothing
        /// while the handlers run.
        /// </summary>
        void LoadCharacter()
        {
            if(characters.Count == 0)
            {
                ShowConsoleMessage("<color=red>No characters found.</color>");
                return;
            }
			// An index out of range is moved through SelectNextCharacter. For example, after the
			// last of three characters is deleted, the index 2 with Count 2 steps to 3 and wraps
			// to 0.
			if (currentCharacter < 0 || currentCharacter >= characters.Count || characters[currentCharacter] == null)
			{
				int tryout = 0;
				while (!SelectNextCharacter(1) && ++tryout < 99) { }
			}
            int index = 0;
            isCharacterLoading = true;
            // Gender and body type are first applied to an inactive copy. The collider updates and
            // UpdateAll then run on the copy, and the filtered lists are built from the stored
            // gender and body type before the copy is destroyed.
            character = Instantiate(characters[currentCharacter]);
            character.gameObject.SetActive(false);
            character.editSession = true;
            emotions = character.GetComponentInChildren<DHEEmotions>(true);
            updateall = false;
            index = (int)character.gender;
            CharacterGenderEnumeratorChanged(index, characterGenderEnumerator.targetObject);
            characterGenderEnumerator.SetCurrentIndex(index);
            index = (int)character.bodyType;
            CharacterTypeEnumeratorChanged(index, characterTypeEnumerator.targetObject);
            characterTypeEnumerator.SetCurrentIndex(index);
            updateall = true;
			UpdateAll();
            Destroy(character.gameObject);
            // From here on, the handlers act on the stored character itself, placed at the
            // selection spot.
            character = characters[currentCharacter];
            character.transform.position = selectedCharacterPosition.position;
            emotions = character.GetComponentInChildren<DHEEmotions>();
			//texts
			nameInput.text = character.name;
			index = GetDropdownIndex(originGames, character.originGame);
			originDropdown.value = index;
			//props
			index = GetSpriteIndex(hairSpritesList, character.visualData.hairSprite.name);
            // Each part follows the same pattern: find the stored value's index, run the handler,
            // then move the enumerator. If a name or colour is not in its list, index 0 is used,
            // so the handler replaces the stored value with the first entry.
            CharacterHairSpriteEnumeratorChanged(index, characterHairSpriteEnumerator.targetObject);
            characterHairSpriteEnumerator.SetCurrentIndex(index);
			index = GetColorIndex(hairColors, character.visualData.hairRenderer.color);
            CharacterHairColorEnumeratorChanged(index, characterHairColorEnumerator.targetObject);
            characterHairColorEnumerator.SetCurrentIndex(index);
			index = GetSpriteIndex(headSpritesList, character.visualData.headRenderer.sprite.name);
            CharacterHeadSpriteEnumeratorChanged(index, characterHeadSpriteEnumerator.targetObject);
            characterHeadSpriteEnumerator.SetCurrentIndex(index);
			index = GetColorIndex(skinColors, character.visualData.bodyRenderer.color);
            CharacterSkinColorEnumeratorChanged(index, characterSkinColorEnumerator.targetObject);
            characterSkinColorEnumerator.SetCurrentIndex(index);
			index = GetSpriteIndex(eyesSpritesList, character.visualData.eyesOpenRenderer.sprite.name);
            CharacterEyesSpriteEnumeratorChanged(index, characterEyesSpriteEnumerator.targetObject);
            characterEyesSpriteEnumerator.SetCurrentIndex(index);
			index = GetColorIndex(makeupColors, character.visualData.makeupRenderer.color);
            CharacterMakeupColorEnumeratorChanged(index, characterMakeupColorEnumerator.targetObject);
            characterMakeupColorEnumerator.SetCurrentIndex(index);
            // Nose and mouth are read from the emotions component, not from visualData, so these
            // parts depend on the DHEEmotions found under the character.
            index = GetSpriteIndex(noseSpritesList, emotions.noseRenderer.sprite.name);
            CharacterNoseSpriteEnumeratorChanged(index, characterNoseSpriteEnumerator.targetObject);
            characterNoseSpriteEnumerator.SetCurrentIndex(index);
            index = GetSpriteIndex(eyebrowsSpritesList, emotions.eyebrowsSpriteSetID);
            CharacterEyebrowsSpriteEnumeratorChanged(index, characterEyebrowsSpriteEnumerator.targetObject);
            characterEyebrowsSpriteEnumerator.SetCurrentIndex(index);
            index = GetColorIndex(eyebrowsHairColors, emotions.eyebrowsRenderer.color);
            CharacterEyebrowsColorEnumeratorChanged(index, characterEyebrowsHairColorEnumerator.targetObject);
            characterEyebrowsHairColorEnumerator.SetCurrentIndex(index);
            index = GetSpriteIndex(mouthSpritesList, emotions.mouthSpriteSetID);
            CharacterMouthSpriteEnumeratorChanged(index, characterMouthSpriteEnumerator.targetObject);
            characterMouthSpriteEnumerator.SetCurrentIndex(index);
			index = GetColorIndex(lipsColors, emotions.exterior.color);
            CharacterLipsColorEnumeratorChanged(index, characterLipsColorEnumerator.targetObject);
            characterLipsColorEnumerator.SetCurrentIndex(index);
            // Index -1 means the outfit socket has no child. Otherwise the first child is matched
            // by name against the filtered clothes, and 0 is used with a console message if no
            // name matches.
            index = -1;
			if (character.socketData.outfit.transform.childCount > 0)
			{
				var ochild = character.socketData.outfit.transform.GetChild (0);
				if (ochild) {
					for(int n=0; n<clothesList.Count; n++)
					{
						if (clothesList [n].name == ochild.name) {
							index = n;
							break;
						}
					}
					if (index == -1) {
						index = 0;
						ShowConsoleMessage ("Cloth not found: ", null, ochild.name);
					}
				}
			}
            // updateauto is cleared so that moving the clothes enumerator does not destroy and
            // re-create the outfit already on the character.
            updateauto = false;
            characterClothesEnumerator.SetCurrentIndex(index);
            updateauto = true;
            // The save button's colour reflects the loaded character's edited flag.
            butSave.GetComponent<Image>().color = (!editedlist[currentCharacter]) ? buttonColor : editedCharColor;
            isCharacterLoading = false;
            ShowDeletePanel(false);
        }

        /// <summary>
        /// Compares the part of spriteName before its first hyphen with each entry name. For
        /// example, a sprite named curly-2 matches the entry curly. An empty name returns 0 without
        /// logging anything.
        /// </summary>
        int GetSpriteIndex(List<SpriteToChar> spriteList, string spriteName)
        {
            if (string.IsNullOrEmpty(spriteName)) return 0;
            for (int n = 0; n < spriteList.Count; n++)
            {
                var array = spriteName.Split(new char[] { '-' });
                if (spriteList[n].name == array[0])
                    return n;
            }
            Debug.LogError("Sprite not found: " + spriteName + ". Sprite with index 0 was assigned.");
            return 0;
        }
        /// <summary>
        /// Needs exact colour equality to match and returns 0 when no palette entry matches.
        /// </summary>
        int GetColorIndex(List<Color> colorList, Color colorName)
        {
            for (int n = 0; n < colorList.Count; n++)
            {
                if (colorList[n] == colorName) return n;
            }
			return 0;
        }
		/// <summary>
		/// Returns the array position of the origin name, or 0 for an empty or unknown name; only
		/// an unknown name is logged.
		/// </summary>
		int GetDropdownIndex(string[] dropdownArray, string dropdownText)
		{
			if (string.IsNullOrEmpty (dropdownText)) return 0;
			for (int n = 0; n < dropdownArray.Length; n++) {
				if (dropdownArray [n] == dropdownText)
					return n;
			}
			Debug.LogError("Origin game not found: " + dropdownText + ". Sprite with index 0 was assigned.");
			return 0;
        }

        #region Save/Delete
        /// <summary>
        /// Toggles the clone panel. When it opens, the name field is filled with the current name
        /// plus " Clone" and gets focus.
        /// </summary>
        public void ToggleClonePanel()
        {
            goCloneChar.gameObject.SetActive(!goCloneChar.gameObject.activeSelf);
            if (!goCloneChar.gameObject.activeSelf) return;
            saveAsNameInput.text = character.name + " Clone";
            saveAsNameInput.Select();
        }

        /// <summary>
        /// Acts only while the clone panel is open. A name already used by a loaded character is
        /// refused and the field gets focus again; otherwise the current character is copied under
        /// the typed name.
        /// </summary>
        public void CloneCharacter()
        {
            if (!goCloneChar.gameObject.activeSelf) return;
            for (int n=0; n<characters.Count; n++)
            {
                if(characters[n].name == saveAsNameInput.text)
                {
                    ShowConsoleMessage("<color=red><b>already exists!</b></color>", saveAsNameInput.text);
                    saveAsNameInput.Select();
                    return;
                }
            }
            SaveCharacterAs(characters[currentCharacter], saveAsNameInput.text);
        }

        /// <summary>
        /// Removes the current character from DHSharing's lists and sharable games, moves the
        /// resulting files, then destroys it. The characters and editedlist entries at the same
        /// index are dropped together, and selecting the same index loads the next character,
        /// wrapping to the first.
        /// </summary>
        public void DeleteCharacter()
        {
            List<DHSharing.TempFileData> filelist = new List<DHSharing.TempFileData>();
            DHSharing.Instance.DeleteItemFromLists(DeleteCharacterFromList, ref filelist, true);
            DHSharing.Instance.DeleteItemsFromSharable(DeleteCharacterFromGames, ref filelist, true);
            foreach(var n in filelist)
            {
                n.Move();
            }
            string deletedName = character.name;
            Destroy(character.gameObject);
            characters.RemoveAt(currentCharacter);
            editedlist.RemoveAt(currentCharacter);
            UpdateLoadedCharactersAmount();
            SelectCharacter(currentCharacter);
            ShowDeletePanel(false);
            ShowConsoleMessage("<color=red>was deleted.</color>", name:deletedName);
        }

        /// <summary>
        /// Predicate passed to DHSharing. It accepts only the record equal to the current
        /// character's share information.
        /// </summary>
        bool DeleteCharacterFromList(DHShareItem.ShareInformation information)
        {
            if(character.GetComponent<DHShareItem>().shareInformations == information)
            {
                Debug.Log(information);
                return true;
            }
            return false;
        }

        bool DeleteCharacterFromGames(DHShareItem.ShareInformation information)
        {
            if (character.GetComponent<DHShareItem>().shareInformations == information)
            {
                Debug.Log(information);
                return true;
            }
            return false;
        }

        public void ToggleDeletePanel()
        {
            ShowDeletePanel(!goDeletePanel.activeSelf);
        }

        /// <summary>
        /// Opening the panel enables the prefab delete button only if a matching prefab file exists
        /// at that path, relative to the process working directory.
        /// </summary>
        public void ShowDeletePanel(bool show)
        {
            goDeletePanel.SetActive(show);
            if (!show) return;
            string dir = "Assets/" + prefabDirectory + "/" + character.name + ".prefab";
            btnDeletePrefab.interactable = File.Exists(dir);
        }

        /// <summary>
        /// Flags the current character as edited and tints the save button. It does nothing while a
        /// character is loading or when currentCharacter is outside editedlist.
        /// </summary>
        void MarkEdited()
        {
            if (isCharacterLoading || editedlist == null || currentCharacter < 0 || currentCharacter >= editedlist.Count) return;
            butSave.GetComponent<Image>().color = editedCharColor;
            editedlist[currentCharacter] = true;
            UpdateEditedUnedited();
        }

        /// <summary>
        /// Clears one edited flag. The save button colour is reset only when that index is the
        /// character on screen.
        /// </summary>
        void MarkUnedited(int index)
        {
            if (editedlist == null || index < 0 || index >= editedlist.Count) return;
            editedlist[index] = false;
            if (index == currentCharacter)
                butSave.GetComponent<Image>().color = buttonColor;
            UpdateEditedUnedited();
        }

        /// <summary>
        /// Counts the edited flags. The unsaved label shows the count, or is emptied when it is
        /// zero.
        /// </summary>
        void UpdateEditedUnedited()
        {
            int edit = 0;
            for (int n = 0; n < editedlist.Count; n++)
            {
                if (editedlist[n]) edit++;
            }
            if (edit > 0)
                unsavedText.text = "Unsaved Characters: <b>" + edit + "</b>";
            else unsavedText.text = string.Empty;
        }
        #endregion

        /// <summary>
        /// Renames the current character from the name field. If another character already uses the
        /// name, the old name is restored and focus returns to the field. A rename flags the
        /// character as edited.
        /// </summary>
        public void RenameCharacter()
        {
			for (int n = 0; n < characters.Count; n++) {
				if (characters [n].name == nameInput.text && n != currentCharacter) {
					ShowConsoleMessage ("<color=red>This caharcter name already exists:</color>", null, nameInput.text);
					nameInput.text = character.name;
					nameInput.Select ();
					return;
				}
			}
			character.name = nameInput.text;
            MarkEdited();
        }

        public void OpenEmotions()
        {
            emotions.HandleBeginForced();
        }

		/// <summary>
		/// Switches the on-screen character between sitting and standing. The pose is not recorded
		/// as an edit.
		/// </summary>
		public void Sit(bool sit)
		{
			if (sit)
				character.ChangeToSit ();
			else
				character.ChangeToStanding ();
		}

		/// <summary>
		/// Copies the dropdown's origin into the character; this relies on the dropdown order
		/// matching originGames.
		/// </summary>
		public void ChangeOriginGame()
		{
			character.originGame = originGames [originDropdown.value];
            MarkEdited();
        }

        void UpdateLoadedCharactersAmount()
        {
            loadedText.text = "Characters Loaded: <b>" + characters.Count + "</b>";
        }

        /// <summary>
        /// Wraps an optional name before the message and an optional key after it, both in yellow.
        /// It then adds the text to the console and extends the display time.
        /// </summary>
        void ShowConsoleMessage(string message, string name = "", string key = "")
        {
            if(!string.IsNullOrEmpty(name))
                message = "<color=yellow>" + name + "</color> " + message;
            if (!string.IsNullOrEmpty(key))
                message = message +" <color=yellow>" + key + "</color>";
            // If the exact message is already one of the console lines, nothing is added and the
            // timer is left as it was.
            string[] sms = txtConsole.text.Split(new string[] { "\n" }, System.StringSplitOptions.None);
            foreach (var c in sms)
            {
                if (c == message)
                    return;
            }
            // A visible console gets a new line; a hidden one is cleared and starts with this
            // message.
            if (txtConsole.transform.parent.gameObject.activeSelf)
                txtConsole.text += "\n" + message;
            else txtConsole.text = message;
            // Each character adds 0.02 seconds, colour tags included, so a 50-character message
            // adds one second.
            messageTimer += message.Length * 0.02f;
            txtConsole.transform.parent.gameObject.SetActive(true);
        }

        /// <summary>
        /// Counts down the console timer each frame. At zero it hides the console and clears its
        /// text.
        /// </summary>
        void Update()
        {
            if (messageTimer <= 0) return;
            messageTimer -= Time.deltaTime;
            if(messageTimer <= 0)
            {
                messageTimer = 0;
                txtConsole.transform.parent.gameObject.SetActive(false);
                txtConsole.text = string.Empty;
            }
        }

        #region Old Loading System
        /// <summary>
        /// Folder used both for Resources.LoadAll in CharImportShow and for the Assets path checked
        /// in ShowDeletePanel.
        /// </summary>
        [SerializeField] string prefabDirectory = "_TempCharacters";
        #endregion

        /// <summary>
        /// A named set of sprites with the gender and body type pairs it fits. How many sprites a
        /// set needs depends on the part: one for hair, head, eyes and nose, three for eyebrows,
        /// and pairs for mouths.
        /// </summary>
        [Serializable]
        public class SpriteToChar
        {
            [Serializable]
            public class CharCompatibility
            {
                public CharacterGender gender;
                public CharacterBodyType type;
            }
            /// <summary>
            /// Matched against the part of a stored sprite name before its first hyphen, or against
            /// the stored eyebrow or mouth set ID.
            /// </summary>
            public string name;
            public List<CharCompatibility> compatibleChars;
            public List<Sprite> sprite;
        }
    }
}
