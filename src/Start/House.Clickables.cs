// The house's clickables and spawners, in the living room (local x 13..19): a lamp, a radio, a toaster, a fridge
// that hands out food and a fruit bowl that a constant spawner keeps filled.
using Dollhouse.Core;
using Dollhouse.Extensions;
using UnityEngine;
using UnityEngine.Rendering;

namespace Dollhouse.Start
{
    public static partial class HouseScene
    {
        static partial void AddClickables()
        {
            HouseClickables.Add(Rooms["LivingRoom"].gameObject);
        }
    }

    // The builders of the clickables (a class of their own, so their helpers meet no other part's names).
    static class HouseClickables
    {
        const string FridgeTag = "Food\\Fridge", CounterTag = "Food\\Counter", BowlTag = "Food\\Bowl";

        public static void Add(GameObject living)
        {
            // The lamp: DHEClick toggles it on each release; it clicks on release only, and a PlayMaker FSM follows the pointer.
            DHClickableObject lamp = Clickable(living, "Lamp", 16.3f, 7.3f, 0.8f, 1.5f);
            lamp.pointerUpSound = Art.Clip("LampSwitch", 0.2f);
            lamp.pointerUpSoundvolume = 1f;
            lamp.gameObject.AddComponent<Animator>().runtimeAnimatorController = StandIn.MediaAssets.Controller("Lamp",
                StandIn.MediaAssets.Clip("Default", 1f), StandIn.MediaAssets.Clip("click", 1f));
            DHEClick click = lamp.gameObject.AddComponent<DHEClick>();
            click.onSound = Art.Clip("LampOn", 0.5f);
            click.offSound = Art.Clip("LampOff", 0.5f);
            click.onSoundVolume = click.offSoundVolume = 1f;
            HutongGames.PlayMaker.Fsm fsm = lamp.gameObject.AddComponent<PlayMakerFSM>().Fsm;
            fsm.Name = "LampFsm";
            fsm.AddState("Idle");
            fsm.AddState("Pressed");
            fsm.AddState("Released");
            fsm.AddTransition("Idle", "OnPointerDown", "Pressed");
            fsm.AddTransition("Released", "OnPointerDown", "Pressed");
            fsm.AddTransition("Pressed", "OnPointerUp", "Released");

            // The radio: sounds on pointer down, up and while held.
            DHClickableObject radio = Clickable(living, "Radio", 18.5f, 3f, 0.9f, 0.8f);
            radio.pointerDownSound = Art.Clip("RadioDown", 0.2f);
            radio.pointerUpSound = Art.Clip("RadioUp", 0.2f);
            radio.pointerHoldSound = Art.Clip("RadioHold", 1f);
            radio.pointerDownSoundvolume = radio.pointerUpSoundvolume = radio.pointerHoldSoundvolume = 1f;

            // The toaster: a flip-book of three frames played on each tap.
            DHClickableObject toaster = Clickable(living, "Toaster", 17.2f, 3f, 1f, 0.8f);
            DHEClickObjectAnimation flipBook = toaster.gameObject.AddComponent<DHEClickObjectAnimation>();
            flipBook.objects = new GameObject[3];
            for (int i = 0; i < flipBook.objects.Length; i++)
                Dollhouse.Start.Build.Sprite(flipBook.objects[i] = Dollhouse.Start.Build.Child(toaster.gameObject, "Frame" + i), "Toast" + i, 100, 80, SpriteLayer.Interactive, 1);
            flipBook.clickSound = Art.Clip("ToasterClick", 0.3f);

            // The fridge: each tap brings the next food of its pool out onto the counter beside it; food put back in it
            // returns to the pool.
            DHClickableObject fridge = Clickable(living, "Fridge", 14f, 4.5f, 2f, 4f);
            Food(Dollhouse.Start.Build.Child(fridge.gameObject, "Pool"), 0, new[] { FridgeTag, CounterTag }, "Apple", "Cheese", "Milk");
            DHSocket placeBack = fridge.gameObject.AddComponent<DHSocket>();
            placeBack.socketTag = new DHTagsDefinitions.SensitiveType { name = FridgeTag };
            DHClickSpawner spawner = fridge.gameObject.AddComponent<DHClickSpawner>();
            spawner.spawnTarget = Socket(fridge.gameObject, "Counter", 1.8f, -1.9f, CounterTag).transform;
            spawner.spawnTarget.GetComponent<DHSocket>().maxAcceptedItems = -1;
            spawner.layer = SpriteLayer.Interactive;
            spawner.sortOrder = 5;
            spawner.itemsLeft = 5;

            // The fruit bowl: a constant spawner filling its two sockets from its pool.
            GameObject bowl = Dollhouse.Start.Build.Child(living, "FruitBowl", 17.75f, 6f);
            Food(Dollhouse.Start.Build.Child(bowl, "Pool"), 10, new[] { BowlTag }, "Pear", "Plum", "Banana");
            DHConstantSpawner constant = bowl.AddComponent<DHConstantSpawner>();
            constant.spawnTargets = new Transform[2];
            for (int i = 0; i < constant.spawnTargets.Length; i++)
            {
                DHSocket place = Socket(bowl, "Place" + i, i * 1.5f - 0.75f, 0f, BowlTag);
                place.GoToAnchorX = place.GoToAnchorY = true;
                constant.spawnTargets[i] = place.transform;
            }
            constant.TimeBetweenSpawnsStart = 1f;
            constant.TimeBetweenSpawnsEnd = 2f;
            constant.layer = SpriteLayer.Interactive;
        }

        // A clickable with a sprite and a trigger on L_INTERACTIVE, at a room's local position.
        static DHClickableObject Clickable(GameObject room, string name, float x, float y, float width, float height)
        {
            GameObject go = Dollhouse.Start.Build.Child(room, name, x, y);
            Dollhouse.Start.Build.Sprite(go, name, (int)(width * 100), (int)(height * 100), SpriteLayer.Interactive);
            Dollhouse.Start.Build.Box(go, width, height, PhysicsLayer.L_INTERACTIVE(), true);
            go.AddComponent<SortingGroup>();
            return go.AddComponent<DHClickableObject>();
        }

        // A socket for food: a 1 x 1 trigger on L_INTERACTIVE.
        static DHSocket Socket(GameObject parent, string name, float x, float y, string socketTag)
        {
            GameObject go = Dollhouse.Start.Build.Child(parent, name, x, y);
            Dollhouse.Start.Build.Box(go, 1f, 1f, PhysicsLayer.L_INTERACTIVE(), true);
            go.AddComponent<SortingGroup>();
            DHSocket socket = go.AddComponent<DHSocket>();
            socket.socketTag = new DHTagsDefinitions.SensitiveType { name = socketTag };
            return socket;
        }

        // Draggable food in a spawner's pool, identified from 9001 + firstID on, fitting the socket tags.
        static void Food(GameObject pool, int firstID, string[] socketTags, params string[] names)
        {
            for (int i = 0; i < names.Length; i++)
            {
                GameObject go = Dollhouse.Start.Build.Child(pool, names[i]);
                go.AddComponent<DHIdentifier>().ID = 9001 + firstID + i;
                Dollhouse.Start.Build.Box(go, 0.6f, 0.6f, PhysicsLayer.L_INTERACTIVE(), true);
                go.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
                go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
                go.AddComponent<SortingGroup>();
                go.AddComponent<DHPhysics>().placementLayers = 1 << PhysicsLayer.L_FLOOR();
                DHDraggableObject food = go.AddComponent<DHDraggableObject>();
                food.socketTags = System.Array.ConvertAll(socketTags, tag => new DHSocketTag(new DHTagsDefinitions.SensitiveType { name = tag }, Vector2.zero));
                food.hoverTags = new DHHoverTag[0];
                food.dropSound = DHSoundManager.GeneralDropSoundClipsType.Foods;
                GameObject sprite = Dollhouse.Start.Build.Child(go, "Sprite");
                Dollhouse.Start.Build.Sprite(sprite, names[i], 60, 60, SpriteLayer.Interactive);
                sprite.AddComponent<DHSprites>();
            }
        }
    }
}
