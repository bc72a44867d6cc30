// The kitchen's items: food, a plate and a stove; a kettle, a coffee cup and a juice; a duster and dust; a drum
// with its sticks and a cassette player with a cassette; a toy car on a rug; wood and a fireplace; seeds, a pot
// and a watering can; a door, a cupboard that toggles, and blocks that stack.
using Dollhouse.Core;
using Dollhouse.Custom.Hotel;
using Dollhouse.Extensions;
using UnityEngine;

namespace Dollhouse.Start
{
    static partial class HouseItems
    {
        /// <summary>
        /// Each tag is a string that Tag turns into a DHTagsDefinitions.SensitiveType, and each is
        /// used on both sides: in a draggable's socket or hover list and on the socket, hover or
        /// component that carries the same name (PlateTag, for example, sits on the apple, the
        /// sausage and the plate's Food socket).
        /// </summary>
        public const string PlateTag = "Consumables\\Plate", StoveTag = "Kitchen\\Stove", CoffeeTag = "Kitchen\\Coffee",
            DustTag = "Cleaning\\Dust", CassetteTag = "Media\\Cassette", FireplaceTag = "Fire\\Fireplace", WoodTag = "Fire\\WoodBasket",
            PotTag = "Garden\\Pot", HandLeft = "Default\\CharLeftHand", HandRight = "Default\\CharRightHand";
        /// <summary>
        /// Draggable numbers every draggable upward from nextId = 91100, so these hand-set IDs
        /// below it never meet an automatic one.
        /// </summary>
        public const int CassettePlayerId = 91001, CassetteId = 91002, CassetteSpritesId = 91003;

        // An apple eaten in three bites at the mouth, a plate to put food on, a sausage that cooks on the stove.
        static void AddFood(GameObject room)
        {
            // The apple goes onto the plate through PlateTag and to her mouth through the Mouth
            // hover.
            DHEFoodItem apple = Draggable(room, "Apple", 14f, 5.95f, 0.4f, 0.4f, new[] { PlateTag }, new[] { Mouth }).gameObject.AddComponent<DHEFoodItem>();
            apple.foodSprites.AddRange(new[] { Art.Sprite("Apple", 40, 40), Art.Sprite("AppleBitten", 40, 40), Art.Sprite("AppleCore", 40, 40) });
            // The three sprites are listed in eating order, so the first bite moves past index 0.
            apple.currentState = -1;
            apple.isOnlyFood = apple.destroyAfterLastState = true;
            apple.generalConsumeSound = DHSoundManager.GeneralConsumingSound.Bite;

            // The plate has no tags of its own; its Food socket sits on its Sprites child with a
            // kinematic body (body true), as a socket under a draggable needs.
            DHDraggableObject plate = Draggable(room, "Plate", 15.6f, 5.85f, 1f, 0.2f);
            DHSocket onPlate = Socket(SpritesOf(plate), "Food", PlateTag, 0f, 0.2f, 0.8f, 0.4f, true);
            onPlate.GoToAnchorX = onPlate.GoToAnchorY = true;
            onPlate.gameObject.AddComponent<DHEPlate>();

            // The sausage lists StoveTag before PlateTag, and it carries both a food component and
            // a cooking one on the same object.
            DHDraggableObject sausage = Draggable(room, "Sausage", 14.7f, 5.85f, 0.5f, 0.2f, new[] { StoveTag, PlateTag }, new[] { Mouth });
            DHEFoodItem food = sausage.gameObject.AddComponent<DHEFoodItem>();
            food.generalConsumeSound = DHSoundManager.GeneralConsumingSound.Bite;
            DHECookingFoodItem cooking = sausage.gameObject.AddComponent<DHECookingFoodItem>();
            cooking.cookingStates = new[] { Art.Sprite("SausageCooked", 50, 20), Art.Sprite("SausageBrowning", 50, 20) };
            // It starts at index 1 of cookingStates, the "SausageBrowning" sprite, not at index 0.
            cooking.currState = 1;
            cooking.fryingSound = Art.Clip("Frying", 1f);

            // The stove is a plain child and not a Draggable, so it gets no body and no DHPhysics
            // and stays where it is put.
            GameObject stove = Build.Child(room, "Stove", 19.5f, 3f);
            Build.Sprite(stove, "Stove", 140, 200, SpriteLayer.Background, 2);
            DHSocket hob = Socket(stove, "Hob", StoveTag, 0f, 0.7f, 1.2f, 0.4f);
            hob.GoToAnchorX = hob.GoToAnchorY = true;
            GameObject burner = Build.Child(stove, "Burner", 0f, 0.5f);
            // Animate makes the first name the default state, so the burner starts in "NoFire" and
            // the knob in "Off"; the four names given to the switcher below must match these clip
            // names exactly.
            Animate(burner, "NoFire", "Fire");
            DHClickableObject knob = Clickable(stove, "Knob", 0f, 0f, 0.4f, 0.4f);
            Animate(knob.gameObject, "Off", "On");
            DHEStove switcher = knob.gameObject.AddComponent<DHEStove>();
            switcher.stoveCont = hob;
            switcher.stoveAnimation = burner.transform;
            switcher.animButtonOn = "On";
            switcher.animButtonOff = "Off";
            switcher.animOnName = "Fire";
            switcher.animOffName = "NoFire";
        }

        // A kettle that pours coffee into the cup under its spout, and a juice drunk at the mouth.
        static void AddLiquids(GameObject room)
        {
            DHDraggableObject kettle = Draggable(room, "Kettle", 14f, 4.45f, 0.8f, 0.6f);
            // hov names CoffeeTag, the tag of the cup rim's DHHovering, so the kettle pairs with
            // the cup and with nothing else here.
            DHEKettle pour = kettle.gameObject.AddComponent<DHEKettle>();
            pour.hov = new DHHoverTag { hoverTag = Tag(CoffeeTag) };
            // The spout is a child of the kettle at (0.5, 0.2), so it moves and turns with the
            // kettle.
            pour.targetPoint = Build.Child(kettle.gameObject, "Spout", 0.5f, 0.2f).transform;
            pour.rotatePoint = new Vector3(0f, 0f, -40f);
            pour.snapPosition = new Vector3(-0.4f, 0.5f, 0f);

            DHDraggableObject cup = Draggable(room, "CoffeeCup", 14.8f, 4.4f, 0.5f, 0.5f);
            DHECoffeeCup coffee = cup.gameObject.AddComponent<DHECoffeeCup>();
            // The coffee sprite is 0.4 wide, and its 0.1 scale below starts it at 0.4 × 0.1 = 0.04
            // units.
            coffee.growThis = Part(SpritesOf(cup), "Coffee", 0f, 0f, 0.4f, 0.4f).transform;
            coffee.growThis.localScale = new Vector3(0.1f, 0.1f, 1f);
            GameObject rim = Build.Child(cup.gameObject, "Rim", 0f, 0.2f);
            // The rim is a trigger on L_SOCKET, unlike the L_INTERACTIVE boxes the helpers build.
            Build.Box(rim, 0.5f, 0.2f, PhysicsLayer.L_SOCKET(), true);
            rim.AddComponent<DHHovering>().hoverTag = Tag(CoffeeTag);

            // A null socket list gives the juice a zero-length socketTags array; it only has the
            // Mouth hover.
            DHDraggableObject juice = Draggable(room, "Juice", 15.5f, 4.4f, 0.3f, 0.5f, null, new[] { Mouth });
            GameObject straw = Build.Child(juice.gameObject, "Straw", 0f, 0.3f);
            Build.Box(straw, 0.2f, 0.1f, PhysicsLayer.L_SOCKET(), true);
            // The straw's socket is built by hand, not with Socket, so it lies on L_SOCKET and has
            // no body of its own.
            DHSocket top = straw.AddComponent<DHSocket>();
            top.socketTag = Tag("Kitchen\\Straw");
            DHECup drink = juice.gameObject.AddComponent<DHECup>();
            drink.waterSocket = top;
            // The same Mouth constant as in the juice's hover list.
            drink.mouthSocket = Tag(Mouth);
            drink.scale = 1f;
            drink.drinkSound = Art.Clip("Gulp", 0.3f);
        }

        // Dust on the wall, which a duster held over it for a while clears.
        static void AddCleaning(GameObject room)
        {
            GameObject dust = Build.Child(room, "Dust", 20.6f, 6f);
            Part(dust, "DustSprite", 0f, 0f, 0.8f, 0.6f);
            // The box matches the 0.8 × 0.6 sprite, and it is a fixed trigger: the dust is a room
            // child, not a draggable.
            Build.Box(dust, 0.8f, 0.6f, PhysicsLayer.L_INTERACTIVE(), true);
            // DustTag is the hover that the duster lists at creation.
            dust.AddComponent<DHHovering>().hoverTag = Tag(DustTag);
            dust.AddComponent<DHEDust>();

            DHDraggableObject duster = Draggable(room, "Duster", 15.9f, 7.65f, 0.3f, 0.6f, null, new[] { DustTag });
            DHEDuster cleaner = duster.gameObject.AddComponent<DHEDuster>();
            // Only the sprite Draggable built exists under Sprites when this runs, so
            // GetComponentInChildren returns it and not the held sprite added next.
            cleaner.restSprite = SpritesOf(duster).GetComponentInChildren<SpriteRenderer>(true);
            cleaner.holdSprite = Part(SpritesOf(duster), "DusterHeld", 0f, 0f, 0.3f, 0.6f);
            // Hidden at start, so only the resting sprite shows.
            cleaner.holdSprite.enabled = false;
            // 0.05 − 0.3 = −0.25, the same form as Draggable's support box offset (0.05 − h/2 with
            // h = 0.6).
            cleaner.offset = new Vector2(0f, 0.05f - 0.3f);
            cleaner.dustSound = Art.Clip("Dusting", 1f);
        }

        // A drum that plays once its sticks are in the other hand, and a cassette player that plays the cassette
        // put into its slot.
        static void AddMedia(GameObject room)
        {
            // The drum lists the left hand first and the sticks the right hand first.
            DHDraggableObject drum = Draggable(room, "Drum", 16.6f, 7.6f, 0.6f, 0.5f, new[] { HandLeft, HandRight });
            Particles(drum.gameObject, "Beats");
            drum.gameObject.AddComponent<DHEDrum>().loopSound = Art.Clip("DrumLoop", 2f);
            Draggable(room, "DrumSticks", 17.2f, 7.4f, 0.4f, 0.1f, new[] { HandRight, HandLeft }).gameObject.AddComponent<DHEDrumSticks>();

            GameObject player = Build.Child(room, "CassettePlayer", 19.4f, 6.3f);
            Build.Sprite(player, "CassettePlayer", 120, 80, SpriteLayer.Background, 2);
            GameObject looks = Build.Child(player, "Looks");
            // This identifier names the player's looks, apart from the slot's CassettePlayerId.
            looks.AddComponent<DHIdentifier>().ID = CassetteSpritesId;
            DHEGrandparentsCassettePlayerSprites sprites = looks.AddComponent<DHEGrandparentsCassettePlayerSprites>();
            // Animate returns the Animator, so the door starts in "Close" and the speaker in
            // "Default".
            sprites.door = Animate(Build.Child(looks, "Door", 0f, 0.1f), "Close", "Open");
            sprites.speaker = Animate(Build.Child(looks, "Speaker", 0.4f, 0f), "Default", "Play");
            // A fixed socket under a room child, so it gets no body.
            DHSocket slot = Socket(player, "Slot", CassetteTag, 0f, 0.1f, 0.8f, 0.4f);
            slot.GoToAnchorX = slot.GoToAnchorY = true;
            slot.gameObject.AddComponent<DHIdentifier>().ID = CassettePlayerId;
            DHECassettePlayerSocket reader = slot.gameObject.AddComponent<DHECassettePlayerSocket>();
            reader.cassettePlayerSprites = looks.transform;

            DHDraggableObject cassette = Draggable(room, "Cassette", 17.3f, 5.85f, 0.4f, 0.2f, new[] { CassetteTag });
            // Draggable has already given the cassette an ID from nextId; this replaces it with
            // CassetteId so that the Reference at the end of this method matches it, though nextId
            // has still moved on by one.
            cassette.GetComponent<DHIdentifier>().ID = CassetteId;
            DHECassette tape = cassette.gameObject.AddComponent<DHECassette>();
            // The cassette and the slot point at each other through References whose IDs equal the
            // DHIdentifiers set above; the slot's side is set only once the cassette exists.
            tape.cassettePlayer = Reference(slot.gameObject, CassettePlayerId);
            tape.sock = new DHSocketTag(Tag(CassetteTag), Vector2.zero);
            tape.inCassettePlayer = Art.Sprite("CassetteIn", 40, 20);
            tape.music = Art.Clip("CassetteMusic", 3f);
            tape.openCasetteSound = Art.Clip("CassetteOpen", 0.3f);
            tape.closeCassetteSound = Art.Clip("CassetteClose", 0.3f);
            reader.cassette = new[] { Reference(cassette.gameObject, CassetteId) };
        }

        /// <summary>
        /// The assignment compiles only through a conversion that RGameObject defines from
        /// GameObject; the ID it then sets must equal the target's DHIdentifier, as both callers
        /// do.
        /// </summary>
        static RGameObject Reference(GameObject target, int id)
        {
            RGameObject reference = target;
            reference.ObjectID = id;
            return reference;
        }

        // A toy car on a rug (a floor area, a trigger DHPlacementCollider): dropped on it, the car drives to its end.
        // Set down there kinematic, the car needs full kinematic contacts to meet the rug.
        static void AddToyCar(GameObject room)
        {
            GameObject rug = Build.Child(room, "Rug", 14.3f, 2.3f);
            Build.Sprite(rug, "Rug", 200, 60, SpriteLayer.Background, 1);
            // A trigger on L_FLOOR, one of the two layers in Draggable's placementLayers, so
            // draggables can land on the rug.
            Build.Box(rug, 2f, 0.6f, PhysicsLayer.L_FLOOR(), true);
            rug.AddComponent<UnityEngine.Rendering.SortingGroup>();
            rug.AddComponent<DHPlacementCollider>();

            DHDraggableObject car = Draggable(room, "ToyCar", 13.8f, 2.6f, 0.6f, 0.3f);
            // Draggable has already added the Rigidbody2D, so GetComponent finds it here.
            car.GetComponent<Rigidbody2D>().useFullKinematicContacts = true;
            car.gameObject.AddComponent<DHEToyCar>().movingSound = Art.Clip("CarMoving", 1f);
        }

        // A fire not yet lit: a heat box it enables once grown, and its flames.
        internal static DHEFire Fire(GameObject parent, float x, float y)
        {
            GameObject flames = Build.Child(parent, "Fire", x, y);
            // The heat box starts disabled and the flames do not play on awake, so the fire starts
            // unlit, with fireHealth at 0.
            BoxCollider2D heat = flames.AddComponent<BoxCollider2D>();
            heat.isTrigger = true;
            heat.enabled = false;
            Particles(flames, "Flames");
            DHEFire fire = flames.AddComponent<DHEFire>();
            fire.fireHealth = 0f;
            return fire;
        }

        // Wood that burns in the fireplace, and seeds that grow into a sprout in the pot when watered.
        static void AddFireAndPlants(GameObject room)
        {
            GameObject fireplace = Build.Child(room, "Fireplace", 20.6f, 2.6f);
            Build.Sprite(fireplace, "Fireplace", 120, 120, SpriteLayer.Background, 2);
            // The fire comes back from Fire so that its sound and the hearth socket can be set
            // here.
            DHEFire fire = Fire(fireplace, 0f, 0.2f);
            fire.sound = Art.Clip("FireCrackle", 2f);
            DHSocket hearth = Socket(fireplace, "Hearth", FireplaceTag, 0f, -0.2f, 1f, 0.4f);
            hearth.maxAcceptedItems = -1;
            hearth.gameObject.AddComponent<DHEFirePlaceSocket>().fire = fire;

            // The wood's two tags match its sock (FireplaceTag) and initialSock (WoodTag).
            DHEWoodForFire wood = Draggable(room, "Wood", 16.2f, 4.25f, 0.6f, 0.2f, new[] { FireplaceTag, WoodTag }).gameObject.AddComponent<DHEWoodForFire>();
            wood.sock = new DHSocketTag(Tag(FireplaceTag), Vector2.zero);
            wood.initialSock = new DHSocketTag(Tag(WoodTag), Vector2.zero);
            wood.inContainer = new[] { Art.Sprite("WoodBurning", 60, 20) };

            GameObject pot = Build.Child(room, "Pot", 18.3f, 2.3f);
            Build.Sprite(pot, "Pot", 80, 60, SpriteLayer.Background, 2);
            Build.Box(pot, 0.8f, 0.6f, PhysicsLayer.L_INTERACTIVE(), true);
            // The pot is a fixed object with its own kinematic body, and its DHSocket sits on the
            // pot itself rather than on a child built by Socket.
            pot.AddComponent<Rigidbody2D>().isKinematic = true;
            pot.AddComponent<DHSocket>().socketTag = Tag(PotTag);
            // A second box, on L_SOCKET, on the Soil child.
            Build.Box(Build.Child(pot, "Soil"), 0.8f, 0.6f, PhysicsLayer.L_SOCKET(), true);

            // The lambda builds the prefab's parts; the result goes to seeds.plant below.
            GameObject sprout = StandIn.Host.Prefab("Sprout", go =>
            {
                go.AddComponent<UnityEngine.Rendering.SortingGroup>();
                DHESprout grows = go.AddComponent<DHESprout>();
                grows.growThis = Build.Child(go, "Stem", 0f, 0.3f).transform;
                // Flowers is a child of the Stem, so the Stem's 0.2 × 0.1 scale multiplies with
                // the flower's own 0.1: its 0.3-wide sprite comes to 0.3 × 0.1 × 0.2 = 0.006 units
                // wide under the prefab root.
                grows.growThis.localScale = new Vector3(0.2f, 0.1f, 1f);
                Part(grows.growThis.gameObject, "StemSprite", 0f, 0f, 0.1f, 0.6f);
                grows.flowers = Build.Child(grows.growThis.gameObject, "Flowers", 0f, 0.3f).transform;
                Part(grows.flowers.gameObject, "Flower", 0f, 0f, 0.3f, 0.3f).transform.localScale = new Vector3(0.1f, 0.1f, 1f);
                grows.state = Build.Child(go, "State").transform;
                Part(grows.state.gameObject, "Leaves", 0f, 0.1f, 0.3f, 0.2f);
                grows.dyingTime = 60f;
            });
            DHESeeds seeds = Draggable(room, "Seeds", 16.5f, 5.95f, 0.3f, 0.4f, new[] { PotTag }).gameObject.AddComponent<DHESeeds>();
            // The same PotTag as the pot's socket, with an offset of 0.5 upward.
            seeds.container = new DHSocketTag(Tag(PotTag), new Vector2(0f, 0.5f), 20f);
            seeds.plant = sprout;
            seeds.flower = Art.Sprite("Daisy", 30, 30);
            seeds.seedingSound = Art.Clip("Seeding", 1f);

            DHDraggableObject can = Draggable(room, "WateringCan", 17.1f, 4.4f, 0.7f, 0.5f);
            GameObject spray = Build.Child(can.gameObject, "Spray");
            // The water drops prefab holds a particle system that does not play on awake.
            spray.AddComponent<DHEInstantiateParticleSystem>().particlePrefab = StandIn.Host.Prefab("WaterDrops", go =>
            {
                ParticleSystem.MainModule main = go.AddComponent<ParticleSystem>().main;
                main.playOnAwake = false;
            });
            DHEWateringCan watering = can.gameObject.AddComponent<DHEWateringCan>();
            // The same component added to the spray above, read back with GetComponent.
            watering.psInstatiate = spray.GetComponent<DHEInstantiateParticleSystem>();
            // PotTag again, so the can, the seeds and the pot all share one tag.
            watering.plantSocket = new DHSocketTag(Tag(PotTag), Vector2.zero);
            watering.wateringPoint = new Vector2(0.6f, -0.2f);
            watering.canPour = true;
            watering.scale = 1f;
            watering.fillSound = Art.Clip("Watering", 1f);
        }

        // A door that opens on a tap, a cupboard that toggles its animation, and two blocks that stack.
        static void AddGeneric(GameObject room)
        {
            DHClickableObject door = Clickable(room, "Door", 21.8f, 7.5f, 1f, 2f);
            Animate(door.gameObject, "close1", "open1");
            DHEDoor opens = door.gameObject.AddComponent<DHEDoor>();
            opens.openSound = Art.Clip("DoorOpen", 0.5f);
            opens.closeSound = Art.Clip("DoorClose", 0.5f);

            DHClickableObject cupboard = Clickable(room, "Cupboard", 22.9f, 7.5f, 0.6f, 1f);
            // Three states: "Closed" is the default, and the toggle switches between the other
            // two.
            Animate(cupboard.gameObject, "Closed", "Open", "Close");
            DHEToggleAnimation toggle = cupboard.gameObject.AddComponent<DHEToggleAnimation>();
            toggle.AnimationName1 = "Open";
            toggle.AnimationName2 = "Close";
            toggle.sound1 = Art.Clip("CupboardOpen", 0.3f);

            // Two blocks, at x 15.9 and 16.9; both get the ID string "Block", and their
            // stackHeightOffset of 0.5 equals their height.
            for (int i = 0; i < 2; i++)
            {
                DHEStackable block = Draggable(room, "Block" + i, 15.9f + i, 2.3f, 0.6f, 0.5f).gameObject.AddComponent<DHEStackable>();
                block.ID = "Block";
                block.stackHeightOffset = 0.5f;
                block.stackingSound = Art.Clip("Stack", 0.3f);
            }
        }
    }
}
