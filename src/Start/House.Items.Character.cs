// The character's part of the items: her emotions, the clothes she wears (a hat, a scarf, shoes) and a pet that
// stands, sits and sleeps and wears a hat of its kind.
using System.Collections.Generic;
using Dollhouse.Core;
using Dollhouse.Extensions;
using UnityEngine;

namespace Dollhouse.Start
{
    static partial class HouseItems
    {
        public const string PetHatTag = "Pets\\PetHat", PetSitTag = "Pets\\PetSitArea";

        // Bodies for her sockets and mouth, as for every socket under a draggable (see Socket); and the emotions
        // panel: three faces (laughing, sad, plain), each a position to tap, over a panel with a body of its own too
        // that answers taps as soon as they begin (a DHClickableObject that is no background).
        internal static void AddCharacterParts(GameObject girl)
        {
            foreach (ISensitive sensitive in girl.GetComponentsInChildren<ISensitive>(true))
                if (sensitive.GetComponent<Rigidbody2D>() == null)
                    sensitive.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;

            DHEEmotions emotions = girl.GetComponentInChildren<DHEEmotions>(true);
            emotions.gameObject.layer = PhysicsLayer.L_INTERACTIVE();
            emotions.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
            emotions.gameObject.AddComponent<DHClickableObject>().actAsBackground = false;
            emotions.spriteCollider.size = new Vector2(2.4f, 1f);
            string[] faces = { "mouth_laugh", "mouth_sad", "mouth_smile" };
            Transform[] positions = new Transform[faces.Length];
            for (int i = 0; i < faces.Length; i++)
            {
                GameObject position = Build.Child(emotions.emotionsObjects.objectUI, "Face" + i, (i - 1) * 0.6f, 0f);
                Part(position, "Photo" + i, 0f, 0f);
                positions[i] = position.transform;
                emotions.datas.Add(new DHEEmotions.EmotionData { interior = Art.Sprite(faces[i], 16, 6), exterior = Art.Sprite(faces[i] + "_lips", 20, 8) });
            }
            emotions.emotionsObjects.postitions = positions;
            emotions.interior.sprite = emotions.datas[2].interior;
            emotions.normalEyebrow = Art.Sprite("EyebrowsNormal", 30, 5);
            emotions.sadEyebrow = Art.Sprite("EyebrowsSad", 30, 5);
            emotions.angryEyebrow = Art.Sprite("EyebrowsAngry", 30, 5);
        }

        // A hat, a scarf and shoes on the high shelf, for the head, neck and feet sockets.
        static void AddClothes(GameObject room)
        {
            DHEHat hat = Draggable(room, "Hat", 14f, 7.5f, 0.6f, 0.3f, new[] { "Default\\CharHat" }).gameObject.AddComponent<DHEHat>();
            hat.hatStates = new DHEHat.HatState { normal = Art.Sprite("Hat", 60, 30), folded = Art.Sprite("HatFolded", 60, 20), hanged = Art.Sprite("HatHanged", 60, 30) };

            DHENeck scarf = Draggable(room, "Scarf", 14.6f, 7.45f, 0.4f, 0.2f, new[] { "Default\\CharNeck" }).gameObject.AddComponent<DHENeck>();
            scarf.hatStates = new DHENeck.NeckState { normal = Art.Sprite("Scarf", 40, 20), folded = Art.Sprite("ScarfFolded", 40, 20), hanged = Art.Sprite("ScarfHanged", 40, 20) };

            DHDraggableObject shoes = Draggable(room, "Shoes", 15.2f, 7.45f, 0.5f, 0.2f, new[] { "Default\\CharShoes" });
            DHEShoes pair = shoes.gameObject.AddComponent<DHEShoes>();
            pair.shoesStates.LeftRenderer = SpritesOf(shoes).GetComponentInChildren<SpriteRenderer>(true);
            pair.shoesStates.RightRenderer = Part(SpritesOf(shoes), "RightShoe", 0.1f, 0f, 0.25f, 0.2f);
        }

        // A dog that sits on its cushion at the start; its bed puts it to sleep, the floor stands it up. It takes a
        // hat in its hat socket, which shows the hat as worn for a standing or a sitting dog.
        static void AddPet(GameObject room)
        {
            Socket(room, "PetBed", "Default\\CharSleepAreaLeft", 21.7f, 2.3f, 0.9f, 0.5f);
            DHSocket cushion = Socket(room, "PetCushion", PetSitTag, 22.9f, 2.3f, 0.6f, 0.5f);

            DHDraggableObject draggable = Draggable(cushion.gameObject, "Dog", 0f, -0.1f, 1f, 0.8f, new[] { PetSitTag, "Default\\CharSleepAreaLeft" });
            GameObject dog = draggable.gameObject;
            GameObject sprites = SpritesOf(draggable);
            // The pet stands on its pivot (its controller puts the support box there): the body and sockets above it.
            sprites.transform.localPosition = new Vector3(0f, 0.4f, 0f);
            SpriteRenderer body = sprites.GetComponentInChildren<SpriteRenderer>(true);
            DHEPetController pet = dog.AddComponent<DHEPetController>();
            pet.bodyType = DHEPetController.PetBodyType.Dog;
            pet.colorShades = new Color[0];
            GameObject head = Build.Child(sprites, "Head", 0.4f, 0.35f);
            pet.visualData = new DHEPetController.PetVisualData
            {
                standSprites = new[] { body.sprite }, sitSprites = new[] { Art.Sprite("DogSit", 80, 80) }, headSprites = new Sprite[0],
                bodyTransform = body.transform, headTransform = head.transform,
                bodyRenderers = new[] { body }, headRenderers = new[] { Part(head, "DogHead", 0f, 0f, 0.4f, 0.4f) },
                eyesOpenRenderer = Part(head, "DogEyesOpen", 0f, 0.05f, 0.2f, 0.05f), eyesCloseRenderer = Part(head, "DogEyesClosed", 0f, 0.05f, 0.2f, 0.05f)
            };
            pet.visualData.eyesCloseRenderer.enabled = false;
            GameObject mouth = Build.Child(head, "Mouth", 0.1f, -0.1f);
            Build.Box(mouth, 0.2f, 0.1f, PhysicsLayer.L_INTERACTIVE(), true);
            mouth.AddComponent<Rigidbody2D>().isKinematic = true;
            DHHovering hover = mouth.AddComponent<DHHovering>();
            hover.hoverTag = Tag(Mouth);
            pet.socketData = new DHEPetController.PetSocketData
            {
                hat = Socket(head, "Hat", PetHatTag, 0f, 0.25f, 0.4f, 0.2f, true), mouth = hover,
                shoes = Socket(sprites, "Shoes", "Pets\\PetShoes", 0f, -0.35f, 0.8f, 0.1f, true),
                outfit = Socket(sprites, "Outfit", "Pets\\PetOutfit", 0f, 0f, 0.6f, 0.4f, true),
                neck = Socket(head, "Neck", "Pets\\PetNeck", 0f, -0.2f, 0.3f, 0.1f, true),
                mask = Socket(head, "Mask", "Pets\\PetMask", 0f, 0f, 0.3f, 0.1f, true),
                glasses = Socket(head, "Glasses", "Pets\\PetGlasses", 0f, 0.05f, 0.3f, 0.1f, true),
                accesory = Socket(sprites, "Accessory", "Pets\\PetAccessory", -0.3f, 0f, 0.3f, 0.3f, true)
            };

            DHEPetDataHolder holder = ScriptableObject.CreateInstance<DHEPetDataHolder>();
            List<Vector2> outline = new List<Vector2> { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f), new Vector2(0.5f, 0.8f), new Vector2(-0.5f, 0.8f) };
            holder.statesSprites.Add(new DHEPetDataHolder.SpritesSave { charType = pet.bodyType, scale = 1f, standingPoints = outline, standingPointsH = outline, sittingPoints = outline, sittingPointsH = outline });
            HouseScene.Game.managers.Add(holder);

            DHDraggableObject hat = Draggable(room, "DogHat", 17.5f, 2.2f, 0.4f, 0.2f, new[] { PetHatTag });
            DHEPetWearable wearable = hat.gameObject.AddComponent<DHEPetWearable>();
            wearable.type = new DHSocketTag(Tag(PetHatTag), Vector2.zero);
            wearable.folded = SpritesOf(hat).transform.GetChild(0).gameObject;
            wearable.worn = new[] { new DHEPetWearable.PetWearableVariants {
                petType = DHEPetController.PetBodyType.Dog,
                wearableStand = Part(SpritesOf(hat), "DogHatStanding", 0f, 0f, 0.4f, 0.2f).gameObject,
                wearableSit = Part(SpritesOf(hat), "DogHatSitting", 0f, 0f, 0.4f, 0.2f).gameObject } };
        }
    }
}
