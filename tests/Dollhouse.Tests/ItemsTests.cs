/*
 * Exercises the Kitchen's interactive items: door and cupboard, toy car, stove and sausage,
 * fireplace, pot and watering can, kettle and cup, blocks, duster, cassette player, clothes, food
 * at the mouth, drum, pet and the character's face. Each test begins from Start, StartInKitchen or
 * GirlInKitchen, feeds touch commands through TestGame.Run, and checks item fields, animator
 * states, sprite names, audio sources and parent transforms. Find fails with the missing path in
 * its message. At turns an object's world position, optionally offset, into screen coordinates.
 * Drag performs a one-second drag and waits half a second.
 */
using Dollhouse.Core;
using Dollhouse.Extensions;
using UnityEngine;
using Xunit;

namespace Dollhouse.Tests
{
    // The household items (House.Items*.cs), each driven by typed input in the started house.
    public class ItemsTests
    {
        /// <summary>
        /// Root of the Kitchen's saved hierarchy; item paths are appended to it.
        /// </summary>
        const string Kitchen = "Kitchen/SaveHierarchy/";

        // The started house with the day's reward already taken, so that its window keeps out of the way.
        static void Start()
        {
            TestGame.StartHouse();
            // Marks the day collected in memory only; nothing is saved here.
            ManagerSingleton<DHSaveManager>.Instance.dailyGifts.CollectDay();
        }

        // The camera in the Kitchen; slid to its right end for the items there.
        static void StartInKitchen(bool right = false)
        {
            Start();
            // Taps the Kitchen navigator and gives the camera a second to move.
            TestGame.Run("tap " + At("LivingRoom/NavigatorToKitchen"), "wait 1");
            if (right)
                TestGame.Run("drag 1000 690 200 690 1", "wait 0.5");
        }

        // The character carried from the Living Room over its navigator into the Kitchen, and stood on its floor at
        // local x 12.
        static DHECharacterController GirlInKitchen()
        {
            Start();
            DHECharacterController girl = Dollhouse.Start.HouseScene.Character.GetComponent<DHECharacterController>();
            // She is grabbed 0.2 above her pivot and held 1.5 s at (1216, 590) to change rooms.
            // She is then moved to (864, 160) and released, and must stand at world x 42 (to zero
            // decimals).
            TestGame.Run("down " + At(girl, 0f, 0.2f), "wait 0.3", "move 1216 590", "wait 1.5", "move 864 160", "wait 0.3", "up 864 160", "wait 1");
            Assert.Equal(42f, girl.transform.position.x, 0);
            return girl;
        }

        static GameObject Find(string path)
        {
            GameObject go = TestGame.Find(path);
            // Fails with the path as message, so a missing object names itself instead of raising
            // a null reference later.
            Assert.True(go != null, path);
            return go;
        }

        static string At(string path)
        {
            return TestGame.At(Find(path).transform.position);
        }

        /// <summary>
        /// The offsets are in world units and are added before conversion to screen coordinates.
        /// </summary>
        static string At(Component component, float dx = 0f, float dy = 0f)
        {
            return TestGame.At(component.transform.position + new Vector3(dx, dy, 0f));
        }

        static void Drag(string from, string to)
        {
            // from and to are screen coordinate strings; the trailing 1 is the drag's duration.
            TestGame.Run("drag " + from + " " + to + " 1", "wait 0.5");
        }

        [Fact]
        public void ADoorOpensAndACupboardTogglesOnATap()
        {
            StartInKitchen(true);
            DHEDoor door = Find(Kitchen + "Door").GetComponent<DHEDoor>();
            Animator cupboard = Find(Kitchen + "Cupboard").GetComponent<Animator>();

            // The door gets 0.6 s before the cupboard tap. Both then report their open states:
            // door isOpen with animator state "open1", and cupboard "Open".
            TestGame.Run("tap " + At(door), "wait 0.6", "tap " + At(cupboard), "wait 0.1");
            Assert.True(door.isOpen);
            Assert.True(door.Anim.GetCurrentAnimatorStateInfo(0).IsName("open1"));
            Assert.True(cupboard.GetCurrentAnimatorStateInfo(0).IsName("Open"));

            // A second tap on each closes them: isOpen false and cupboard state "Close".
            TestGame.Run("tap " + At(door), "wait 0.1", "tap " + At(cupboard), "wait 0.1");
            Assert.False(door.isOpen);
            Assert.True(cupboard.GetCurrentAnimatorStateInfo(0).IsName("Close"));
        }

        // Still at the start; let go on the rug or at the floor's middle height it drives to the end of that and
        // falls silent there; let go on a shelf it stays.
        [Fact]
        public void AToyCarDroppedOnTheRugOrTheFloorDrivesToItsEndAndOnAShelfStays()
        {
            StartInKitchen();
            DHEToyCar car = Find(Kitchen + "Floor/ToyCar").GetComponent<DHEToyCar>();
            AudioSource sound = car.GetComponentInChildren<AudioSource>();
            Collider2D rug = Find(Kitchen + "Rug").GetComponent<Collider2D>();
            Collider2D floor = Find(Kitchen + "Floor").GetComponent<Collider2D>();
            // The car is silent while it stands at rest.
            Assert.False(sound.isPlaying);

            // A short drag 0.3 left and 0.25 up lands it on the rug. After 2 s it is the rug's
            // child and stops 0.3 short of the rug's right edge.
            Drag(At(car), At(car, -0.3f, 0.25f));
            TestGame.Run("wait 2");

            Assert.Same(rug.transform, car.transform.parent);
            Assert.Equal(rug.bounds.max.x - 0.3f, car.transform.position.x, 2);

            Drag(At(car), At(car, 0.2f, 0.25f)); // let go past its end, it drives back to it
            TestGame.Run("wait 1");
            Assert.Equal(rug.bounds.max.x - 0.3f, car.transform.position.x, 2);
            // Having reached its end, the car is silent again.
            Assert.False(sound.isPlaying);

            Drag(At(car), TestGame.At(Find(Kitchen + "ShelfLow").transform.position + new Vector3(0f, 0.3f)));
            // The x is taken right after the drop on the low shelf; a second later it must not
            // have changed.
            float x = car.transform.position.x;
            TestGame.Run("wait 1");
            Assert.Equal("ShelfLow", car.transform.parent.name);
            Assert.Equal(x, car.transform.position.x);

            // Released at x 46 and the floor's middle height, it starts its sound at once. After 4
            // s it is 0.3 short of the floor's right edge and silent.
            Drag(At(car), TestGame.At(new Vector3(46f, floor.bounds.center.y)));
            Assert.True(sound.isPlaying);
            TestGame.Run("wait 4");
            Assert.Equal(floor.bounds.max.x - 0.3f, car.transform.position.x, 2);
            Assert.False(sound.isPlaying);
        }

        [Fact]
        public void ASausageOnTheLitStoveCooks()
        {
            StartInKitchen(true);
            Animator burner = Find(Kitchen + "Stove/Burner").GetComponent<Animator>();
            DHSocket hob = Find(Kitchen + "Stove/Hob").GetComponent<DHSocket>();
            DHEFoodItem sausage = Find(Kitchen + "ShelfMiddle/Sausage").GetComponent<DHEFoodItem>();
            SpriteRenderer look = sausage.GetComponentInChildren<SpriteRenderer>();

            // The knob tap lights the burner. The sausage dragged onto the hob becomes its child,
            // and after 2.5 s it is cooked, shows "SausageCooked" and its frying sound has
            // stopped.
            TestGame.Run("tap " + At(Kitchen + "Stove/Knob"), "wait 0.1");
            Drag(At(sausage), At(hob));
            Assert.True(burner.GetCurrentAnimatorStateInfo(0).IsName("Fire"));
            Assert.Same(hob.transform, sausage.transform.parent);
            TestGame.Run("wait 2.5");
            Assert.True(sausage.isCooked);
            Assert.Equal("SausageCooked", look.sprite.name);
            Assert.False(sausage.transform.Find("sound_Frying").GetComponent<AudioSource>().isPlaying);
        }

        [Fact]
        public void ASausageTakenOffTheStoveStopsCooking()
        {
            StartInKitchen(true);
            DHSocket hob = Find(Kitchen + "Stove/Hob").GetComponent<DHSocket>();
            DHEFoodItem sausage = Find(Kitchen + "ShelfMiddle/Sausage").GetComponent<DHEFoodItem>();
            SpriteRenderer look = sausage.GetComponentInChildren<SpriteRenderer>();

            TestGame.Run("tap " + At(Kitchen + "Stove/Knob"));
            Drag(At(sausage), At(hob));
            // Dragged off the hob to screen (500, 600) right away, the sausage stays at
            // "SausageBrowning", never cooks, and falls silent.
            Drag(At(hob), "500 600");
            TestGame.Run("wait 3");

            Assert.NotSame(hob.transform, sausage.transform.parent);
            Assert.False(sausage.isCooked);
            Assert.Equal("SausageBrowning", look.sprite.name);
            Assert.False(sausage.transform.Find("sound_Frying").GetComponent<AudioSource>().isPlaying);

            TestGame.Run("pause");
            // After a pause and a reload from TestGame.Data, every cooking food's audio sources
            // must be silent; each failure names the food.
            TestGame.StartHouse(TestGame.Data); // and silent after a load
            foreach (DHECookingFoodItem food in Object.FindObjectsOfType<DHECookingFoodItem>())
                foreach (AudioSource sound in food.GetComponentsInChildren<AudioSource>())
                    Assert.False(sound.isPlaying, food.name);
        }

        [Fact]
        public void WoodInTheFireplaceLightsTheFireAndBurnsAway()
        {
            StartInKitchen(true);
            DHEFire fire = Find(Kitchen + "Fireplace/Fire").GetComponent<DHEFire>();
            GameObject wood = Find(Kitchen + "ShelfLow/Wood");

            // Wood laid on the hearth sets fireHealth to 1, starts the fire's particles and sound,
            // and shows "WoodBurning". After 7 more seconds the wood object is inactive.
            Drag(At(wood.transform), At(Kitchen + "Fireplace/Hearth"));
            TestGame.Run("wait 1");
            Assert.Equal(1f, fire.fireHealth, 2);
            Assert.True(fire.GetComponentInChildren<ParticleSystem>().isPlaying);
            Assert.True(fire.GetComponentInChildren<AudioSource>().isPlaying);
            Assert.Equal("WoodBurning", wood.GetComponentInChildren<SpriteRenderer>().sprite.name);

            TestGame.Run("wait 7");
            Assert.False(wood.activeSelf);

            int starts = 0; // sprayed a little, as an extinguisher held on it sprays, it grows back to full once
            fire.OnFireStart += sender => starts++;
            // resetFire is set before the five Extinguish calls; a second later fireHealth must be
            // exactly 1f.
            fire.resetFire = true;
            for (int i = 0; i < 5; i++)
                fire.Extinguish();
            TestGame.Run("wait 1");
            Assert.Equal(1f, fire.fireHealth);
            Assert.Equal(1, starts);

            int ends = 0; // put out as a burnt egg puts it out, it ends once
            fire.OnFireEnd += sender => ends++;
            // After StopFire(0.01f) and 22 s, fireHealth is exactly 0 and the particles have
            // stopped; the end event is counted a second later.
            fire.StopFire(0.01f);
            TestGame.Run("wait 22");
            Assert.Equal(0f, fire.fireHealth);
            Assert.False(fire.GetComponentInChildren<ParticleSystem>().isPlaying);
            TestGame.Run("wait 1");
            Assert.Equal(1, ends);
        }

        [Fact]
        public void SeedsInThePotGrowASproutThatTheWateringCanMakesGrow()
        {
            StartInKitchen(true);
            DHEWateringCan can = Find(Kitchen + "ShelfLow/WateringCan").GetComponent<DHEWateringCan>();
            GameObject pot = Find(Kitchen + "Pot");

            // Seeds dragged onto the pot produce a DHESprout under it within 2.5 s; its growThis
            // height is recorded as the baseline.
            Drag(At(Kitchen + "ShelfMiddle/Seeds"), At(pot.transform));
            TestGame.Run("wait 2.5");
            DHESprout sprout = pot.GetComponentInChildren<DHESprout>();
            Assert.NotNull(sprout);
            float height = sprout.growThis.localScale.y;

            // The pointer is offset by the can's wateringPoint, so that point sits over the pot.
            // Two seconds of watering must raise the sprout by more than 0.1 and bring the can's
            // scale below 1.
            TestGame.Run("down " + At(can), "move " + TestGame.At(pot.transform.position - (Vector3)can.wateringPoint), "wait 2");
            Assert.True(sprout.growThis.localScale.y > height + 0.1f, sprout.growThis.localScale.y + " after " + height);
            Assert.True(can.scale < 1f);
            // Releases the held can away from the pot.
            TestGame.Run("up 640 600");
        }

        [Fact]
        public void AKettleHeldOverTheCupFillsIt()
        {
            StartInKitchen();
            DHEKettle kettle = Find(Kitchen + "ShelfLow/Kettle").GetComponent<DHEKettle>();
            DHECoffeeCup cup = Find(Kitchen + "ShelfLow/CoffeeCup").GetComponent<DHECoffeeCup>();
            float level = cup.growThis.localScale.x;

            // The kettle's targetPoint local offset is taken off the rim's position, so the point
            // ends over the rim. One second must widen the cup's growThis by more than 0.2.
            Vector3 over = cup.transform.Find("Rim").position - kettle.targetPoint.localPosition;
            TestGame.Run("down " + At(kettle), "move " + TestGame.At(over), "wait 1");

            Assert.True(cup.growThis.localScale.x > level + 0.2f, cup.growThis.localScale.x + " after " + level);
            TestGame.Run("up 640 600");
            // Released, the kettle's first child must return to a z rotation of exactly 0.
            Assert.Equal(0f, kettle.transform.GetChild(0).localEulerAngles.z); // let go, it stands upright again
        }

        // Let go off-centre over the other, a block falls beside it with one drop sound; let go over it, it stacks.
        [Fact]
        public void ABlockDroppedOnAnotherStacksOnItAndOffCentreFallsBesideIt()
        {
            StartInKitchen(true);
            DHEStackable lower = Find(Kitchen + "Floor/Block1").GetComponent<DHEStackable>();
            DHEStackable upper = Find(Kitchen + "Floor/Block0").GetComponent<DHEStackable>();

            // Released 0.4 right and 0.5 above the lower block, the upper one stays a Floor child
            // at the lower one's height. The output holds exactly one "[audio] Drop" match.
            string heard = TestGame.Output("drag " + At(upper) + " " + At(lower, 0.4f, 0.5f) + " 1", "wait 1.5");
            Assert.Equal("Floor", upper.transform.parent.name);
            Assert.Equal(lower.transform.position.y, upper.transform.position.y, 2);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(heard, @"\[audio\] Drop"));

            // Grabbed 0.2 above its pivot and released 0.7 above the lower block, it joins
            // lower.stack under a "Stack" parent, 0.5 higher than the lower block.
            Drag(At(upper, 0f, 0.2f), At(lower, 0f, 0.7f));
            TestGame.Run("wait 0.5");

            Assert.Contains(upper, lower.stack);
            Assert.Equal("Stack", upper.transform.parent.name);
            Assert.Equal(lower.transform.position.y + 0.5f, upper.transform.position.y, 2);
        }

        [Fact]
        public void ADusterHeldOverTheDustClearsIt()
        {
            StartInKitchen(true);
            GameObject dust = Find(Kitchen + "Dust");

            // Holding the duster over the dust for 3 s turns off the dust's collider and fades its
            // sprite to zero alpha.
            TestGame.Run("down " + At(Kitchen + "ShelfHigh/Duster"), "move " + At(dust.transform), "wait 3");

            Assert.False(dust.GetComponent<BoxCollider2D>().enabled);
            Assert.Equal(0f, dust.GetComponentInChildren<SpriteRenderer>().color.a, 2);
            TestGame.Run("up 640 600");
        }

        [Fact]
        public void ACassetteInThePlayerPlaysItsMusic()
        {
            StartInKitchen(true);
            GameObject cassette = Find(Kitchen + "ShelfMiddle/Cassette");
            DHSocket slot = Find(Kitchen + "CassettePlayer/Slot").GetComponent<DHSocket>();

            // In the slot, the cassette becomes the slot's child, the speaker animator plays
            // "Play", and the cassette's audio plays the "CassetteMusic" clip.
            Drag(At(cassette.transform), At(slot));

            Assert.Same(slot.transform, cassette.transform.parent);
            Assert.True(Find(Kitchen + "CassettePlayer/Looks/Speaker").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Play"));
            Assert.True(cassette.GetComponentInChildren<AudioSource>().isPlaying);
            Assert.Equal("CassetteMusic", cassette.GetComponentInChildren<AudioSource>().clip.name);
        }

        [Fact]
        public void TheCharacterWearsAHatAScarfAndShoes()
        {
            DHECharacterController girl = GirlInKitchen();
            DHECharacterController.CharacterSocketData on = girl.socketData;
            DHEHat hat = Find(Kitchen + "ShelfHigh/Hat").GetComponent<DHEHat>();
            DHENeck scarf = Find(Kitchen + "ShelfHigh/Scarf").GetComponent<DHENeck>();
            DHEShoes shoes = Find(Kitchen + "ShelfHigh/Shoes").GetComponent<DHEShoes>();

            // Each piece is dropped on its own socket from socketData.
            Drag(At(hat), At(on.hat));
            Drag(At(scarf), At(on.neck));
            Drag(At(shoes), At(on.shoes));

            Assert.Same(on.hat.transform, hat.transform.parent);
            // The hat swaps the hair sprite to "HairSafe" and hides the wig; the worn scarf shows
            // "Scarf", and the shoes flip their left renderer.
            Assert.Equal("HairSafe", girl.visualData.hairRenderer.sprite.name);
            Assert.False(on.wig.gameObject.activeSelf);
            Assert.Same(on.neck.transform, scarf.transform.parent);
            Assert.Equal("Scarf", scarf.GetComponentInChildren<SpriteRenderer>().sprite.name);
            Assert.Same(on.shoes.transform, shoes.transform.parent);
            Assert.True(shoes.shoesStates.LeftRenderer.flipX);
        }

        [Fact]
        public void AnAppleHeldAtTheMouthIsEatenBiteByBite()
        {
            DHECharacterController girl = GirlInKitchen();
            DHEFoodItem apple = Find(Kitchen + "ShelfMiddle/Apple").GetComponent<DHEFoodItem>();
            SpriteRenderer look = apple.GetComponentInChildren<SpriteRenderer>();

            Vector3 start = apple.transform.position;

            // The apple is held at the mouth without release. At 1.7 s it shows "AppleBitten", and
            // at 3.3 s it shows "AppleCore".
            TestGame.Run("down " + At(apple), "move " + At(girl.socketData.mouth), "wait 1.7");
            Assert.Equal("AppleBitten", look.sprite.name);
            TestGame.Run("wait 1.6");
            Assert.Equal("AppleCore", look.sprite.name);

            // The last bite eats it up: the house's pool puts a whole one back where it was.
            TestGame.Run("wait 1.6");
            // After the third bite the apple is no longer moving, looks whole again and is back at
            // its starting x.
            Assert.False(apple.GetComponent<DHDraggableObject>().IsMoving);
            Assert.Equal("Apple", look.sprite.name);
            Assert.Equal(start.x, apple.transform.position.x, 2);
        }

        [Fact]
        public void AnAppleDroppedOnThePlateLiesOnIt()
        {
            StartInKitchen();
            DHEFoodItem apple = Find(Kitchen + "ShelfMiddle/Apple").GetComponent<DHEFoodItem>();
            DHEPlate plate = Find(Kitchen + "ShelfMiddle/Plate/Sprites/Food").GetComponent<DHEPlate>();

            Drag(At(apple), At(plate));

            Assert.Same(plate.transform, apple.transform.parent);
            // On the plate the apple is the Food object's child and its draggable collider is
            // turned off.
            Assert.False(apple.GetComponent<DHDraggableObject>().Physics.DraggableCollider.enabled);
        }

        [Fact]
        public void AJuiceHeldAtTheMouthIsDrunk()
        {
            DHECharacterController girl = GirlInKitchen();
            DHECup juice = Find(Kitchen + "ShelfLow/Juice").GetComponent<DHECup>();

            TestGame.Run("down " + At(juice), "move " + At(girl.socketData.mouth), "wait 2");

            // Two seconds at the mouth must bring the juice's scale below 0.9; the message reports
            // what is left.
            Assert.True(juice.scale < 0.9f, "left " + juice.scale);
            TestGame.Run("up 640 600");
        }

        [Fact]
        public void ADrumPlaysWithItsSticksInTheOtherHand()
        {
            DHECharacterController girl = GirlInKitchen();
            DHEDrum drum = Find(Kitchen + "ShelfHigh/Drum").GetComponent<DHEDrum>();

            // The drum in the left hand does not play until the sticks reach the right hand. Then
            // it plays at volume 1 with its particles running.
            Drag(At(drum), At(girl.socketData.leftHand));
            Assert.False(drum.isPlaying);
            Drag(At(Kitchen + "ShelfHigh/DrumSticks"), At(girl.socketData.rightHand));

            Assert.Same(girl.socketData.leftHand.transform, drum.transform.parent);
            Assert.True(drum.isPlaying);
            Assert.Equal(1f, drum.ac.Volume);
            Assert.True(drum.GetComponentInChildren<ParticleSystem>().isPlaying);

            // A hand that lets its last thing go for the next, even while that one still moves in.
            DHSocket hand = girl.socketData.leftHand;
            // The sticks are found by component type, since they now hang under her right hand
            // rather than at their shelf path.
            DHDraggableObject sticks = Object.FindObjectOfType<DHEDrumSticks>().GetComponent<DHDraggableObject>();
            hand.DiscardLastItem = hand.MoveAnimation = true;
            // Dropping the sticks into the left hand pushes the drum out of it.
            Drag(At(sticks), At(hand));
            Assert.NotSame(hand.transform, drum.transform.parent);
            // The drum comes back in a 0.3 s drag. After 1.5 s it holds the hand, and the sticks
            // have no parent socket and their collider enabled again.
            TestGame.Run("drag " + At(drum) + " " + At(hand) + " 0.3", "wait 1.5");
            Assert.Same(hand.transform, drum.transform.parent);
            Assert.NotSame(hand.transform, sticks.transform.parent);
            Assert.Null(sticks.CurrentSocketParent);
            Assert.True(sticks.Physics.DraggableCollider.enabled);
        }

        [Fact]
        public void APetSitsSleepsAndStandsAndWearsItsHat()
        {
            StartInKitchen(true);
            DHEPetController dog = Find(Kitchen + "PetCushion/Dog").GetComponent<DHEPetController>();
            DHEPetWearable hat = Find(Kitchen + "Floor/DogHat").GetComponent<DHEPetWearable>();
            // The dog starts sitting on its cushion and is always grabbed 0.4 above its pivot.
            Assert.Equal(CharState.Sitting, dog.charState);

            Drag(At(dog, 0f, 0.4f), At(Kitchen + "PetBed"));
            Assert.Equal(CharState.Sleeping, dog.charState);

            // Released at (43, 2.6), away from cushion and bed, it stands and shows the "Dog" body
            // sprite.
            Drag(At(dog, 0f, 0.4f), TestGame.At(new Vector3(43f, 2.6f)));
            Assert.Equal(CharState.Standing, dog.charState);
            Assert.Equal("Dog", dog.visualData.bodyRenderers[0].sprite.name);

            Drag(At(hat), At(dog.socketData.hat));
            Assert.Same(dog.socketData.hat.transform, hat.transform.parent);
            // On the dog, the hat hides its folded look and shows the first standing wear.
            Assert.False(hat.folded.activeSelf);
            Assert.True(hat.worn[0].wearableStand.activeSelf);

            Drag(At(dog, 0f, 0.4f), At(Kitchen + "PetCushion"));
            Assert.Equal(CharState.Sitting, dog.charState);
            Assert.Equal("DogSit", dog.visualData.bodyRenderers[0].sprite.name);
            // Back on the cushion, the sitting sprite and the hat's sitting wear replace the
            // standing ones.
            Assert.True(hat.worn[0].wearableSit.activeSelf);
            Assert.False(hat.worn[0].wearableStand.activeSelf);
        }

        [Fact]
        public void ADogStandsAboveTheFloorAndAHatItsShoesRefuseRestsOnTheFloorQuietly()
        {
            StartInKitchen(true);
            DHEPetController dog = Find(Kitchen + "PetCushion/Dog").GetComponent<DHEPetController>();
            DHDraggableObject hat = Find(Kitchen + "Floor/DogHat").GetComponent<DHDraggableObject>();
            Drag(At(dog, 0f, 0.2f), TestGame.At(new Vector3(50.5f, 2.8f)));
            Assert.True(dog.socketData.shoes.transform.position.y > 2f); // the floor's top

            // The hat is dropped on the dog's shoes socket, which does not keep it. It makes no
            // Drop sound in the next second, and its support collider's bottom ends between 1.99
            // and 2.05, on the floor's top.
            Drag(At(hat), At(dog.socketData.shoes));
            Assert.DoesNotContain("[audio] Drop", TestGame.Output("wait 1"));
            Assert.InRange(hat.Physics.SupportCollider.bounds.min.y, 1.99f, 2.05f);
        }

        [Fact]
        public void TheCharacterBlinks()
        {
            TestGame.StartHouse();
            DHECharacterController.CharacterVisualData eyes = Dollhouse.Start.HouseScene.Character.GetComponent<DHECharacterController>().visualData;

            // Polls every 0.1 s, up to 100 times (10 s), until the closed eyes show; the assertion
            // fails if they never do.
            for (int i = 0; i < 100 && !eyes.eyesCloseRenderer.enabled; i++)
                TestGame.Run("wait 0.1");
            Assert.True(eyes.eyesCloseRenderer.enabled);
            Assert.False(eyes.eyesOpenRenderer.enabled);

            // 0.3 s after closing, the eyes are open again.
            TestGame.Run("wait 0.3");
            Assert.True(eyes.AreEyesOpen());
            Assert.False(eyes.eyesCloseRenderer.enabled);
        }

        [Fact]
        public void ADoubleTapOpensTheEmotionsAndATapOnAFaceTakesIt()
        {
            TestGame.StartHouse();
            DHECharacterController girl = Dollhouse.Start.HouseScene.Character.GetComponent<DHECharacterController>();
            DHEEmotions emotions = girl.GetComponentInChildren<DHEEmotions>();
            string at = At(girl, 0f, 1f);

            // Two taps with no wait between them, 1 above her pivot, open the emotions panel after
            // 1.5 s.
            TestGame.Run("tap " + at, "tap " + at, "wait 1.5");
            Assert.True(emotions.IsActive);

            // A tap on the first child of the second emotion position gives the sad mouth, tears
            // and sad eyebrows, and closes the panel.
            TestGame.Run("tap " + TestGame.At(emotions.emotionsObjects.postitions[1].GetChild(0).position), "wait 1");
            Assert.Equal("mouth_sad", emotions.interior.sprite.name);
            Assert.True(emotions.cry.enabled);
            Assert.Equal("EyebrowsSad", emotions.eyebrowsRenderer.sprite.name);
            Assert.False(emotions.IsActive);
        }
    }
}
