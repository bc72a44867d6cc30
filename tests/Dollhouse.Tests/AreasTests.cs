/*
 * Plays scripted sessions in single rooms of the started house and checks object state after each
 * step. Every test begins with GoTo, which starts the house, collects the day's gift and moves the
 * camera to one room. Named then finds an object by name under that room's path. Tap, Drag and
 * Playing turn such objects into a tap, a drag onto another object, or a check of the Animator's
 * state on layer 0. Input goes to TestGame.Run as text commands built around the position text
 * from TestGame.At. Each step lets the game run for a while before the asserts read the scene.
 */
using Dollhouse.Core;
using StandIn;
using UnityEngine;
using Xunit;

namespace Dollhouse.Tests
{
    public class AreasTests
    {
        // The started house, today's gift already collected, the camera in that room (at 0 its left end, at 1 its right).
        static void GoTo(string room, float location = 0f)
        {
            TestGame.StartHouse();
            DHSaveManager.Instance.dailyGifts.CollectDay();
            DHCameraManager.Instance.GoToRoom(room, location);
            // The 0.2 s of play after GoToRoom comes before any test input, so a test's first tap
            // is sent after the camera call.
            TestGame.Run("wait 0.2");
        }

        // An object of that name in that room, wherever a drag or a socket put it.
        static GameObject Named(string room, string name)
        {
            // The room must be followed by a slash, so a sibling whose name only begins with the
            // room name does not match, and neither does the room object itself. The first hit in
            // AllGameObjects order is returned. With no hit the result is null, and the helpers
            // below then fail when they read its transform or components.
            foreach (GameObject go in Host.AllGameObjects())
                if (go.name == name && Host.PathOf(go).StartsWith(room + "/"))
                    return go;
            return null;
        }

        static void Tap(string room, string name, float seconds = 0.5f)
        {
            // The position is read at tap time, so an object moved earlier is tapped where it now
            // is. The wait uses the invariant culture, so 1.5 is always written as "1.5" whatever
            // the machine's locale.
            TestGame.Run("tap " + TestGame.At(Named(room, name).transform.position), "wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        static void Drag(string room, string name, string to)
        {
            // Both ends are read from live positions, so the target is wherever the other object
            // currently sits. The trailing "1" is an argument of the drag command, and one second
            // of play follows before the caller asserts.
            TestGame.Run("drag " + TestGame.At(Named(room, name).transform.position) + " " + TestGame.At(Named(room, to).transform.position) + " 1", "wait 1");
        }

        static bool Playing(string room, string name, string state)
        {
            // IsName matches the state name exactly, so the state names passed by the tests
            // ("ring", "Ring", "Play", "open1") must match each animator's own spelling.
            return Named(room, name).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
        }

        [Fact]
        public void TheHotelElevatorGoesUpAndDownAgainTheAlarmRingsAndTheCannonAimedByItsHandleHitsTheTarget()
        {
            GoTo("Hotel");
            Transform cabin = Named("Hotel", "Cabin").transform;

            // The cabin is called and given 1.5 s before any trip.
            Tap("Hotel", "Call", 1.5f);
            for (int trip = 0; trip < 3; trip++)
            {
                // from alternates 1, 2, 1 over the three trips and to is its opposite, so the
                // trips go 1 to 2, 2 to 1, then 1 to 2. Each press is on the ToFloor button of the
                // elevator the cabin has just reached.
                int from = trip % 2 + 1, to = 3 - from;
                TestGame.Run("tap " + TestGame.At(TestGame.Find("Hotel/Elevator" + from + "/Buttons/ToFloor" + to).transform.position), "wait 2.5");
                // Arrival is checked by where the cabin is parented, under the target elevator's
                // Location, rather than by its coordinates.
                Assert.Equal("Hotel/Elevator" + to + "/Location", Host.PathOf(cabin.parent.gameObject));
            }

            Tap("Hotel", "AlarmClock");
            Assert.True(Playing("Hotel", "AlarmClock", "ring"));

            Vector3 handle = Named("Hotel", "Handle").transform.position;
            // The handle is dragged 0.7 units to the left of where it stands. The barrel's z angle
            // must then lie in the 20 to 26 degree range before the fuse is lit.
            TestGame.Run("drag " + TestGame.At(handle) + " " + TestGame.At(handle + new Vector3(-0.7f, 0f, 0f)) + " 1");
            Assert.InRange(Named("Hotel", "Barrel").transform.localEulerAngles.z, 20f, 26f);
            Tap("Hotel", "Fuse", 1.5f);
            // "(Clone)" is the suffix Instantiate adds to a copy's name, so this finds the
            // explosion that firing spawned.
            Assert.Contains(Host.AllGameObjects(), go => go.name == "Explosion(Clone)");
        }

        [Fact]
        public void TheLidCoversThePotAndAPlatePutOnTheStackIsCleared()
        {
            GoTo("Hotel");

            Drag("Hotel", "Lid", "Pot");
            Assert.Equal("Hotel/Pot/Lid", Host.PathOf(Named("Hotel", "Lid")));
            Assert.False(Named("Hotel", "Soup").activeSelf);
            Assert.True(Named("Hotel", "Lid").GetComponent<CustomScript>().isIn);

            Drag("Hotel", "Plate", "Plates");
            Assert.Equal("Hotel/Plates/Plate", Host.PathOf(Named("Hotel", "Plate")));
            // The plate's arrival is checked through the Food socket, whose Count must drop to
            // zero.
            Assert.Equal(0, Named("Hotel", "Food").GetComponent<DHSocket>().Count);
        }

        [Fact]
        public void TheCinemaProjectorRunsOnTheFilmAndOverheatsIntoFireTheLightSwitchSwitchesAndTheTicketMachineChangesFilmAndPrintsATicket()
        {
            GoTo("Cinema");

            Tap("Cinema", "FilmCase");
            // The film case is tapped first, so the projector starts with the film in place. The
            // projector's light and its ProjectorOn sprite are the checks that it runs.
            Tap("Cinema", "Projector");
            Assert.True(Named("Cinema", "Light").GetComponent<SpriteRenderer>().enabled);
            Assert.Equal("ProjectorOn", Named("Cinema", "Projector").GetComponent<SpriteRenderer>().sprite.name);
            Tap("Cinema", "SpeedLever");
            // Only the second lever tap is followed by 4 s of play. By then the flames must be
            // playing and the fire's collider must be enabled.
            Tap("Cinema", "SpeedLever", 4f);
            Assert.True(Named("Cinema", "Flames").GetComponent<ParticleSystem>().isPlaying && Named("Cinema", "Fire").GetComponent<BoxCollider2D>().enabled);

            Tap("Cinema", "LightSwitch");
            Assert.True(Named("Cinema", "Lights").GetComponent<SpriteRenderer>().enabled);

            Tap("Cinema", "Right");
            // Tapping Right steps to the next film: the screen must show Film2. Assert.Same then
            // requires the video screen's texture to be the very object at thumbnails[1], not an
            // equal copy.
            Assert.Equal("Film2", Named("Cinema", "Screen").GetComponent<SpriteRenderer>().sprite.name);
            Assert.Same(Named("Cinema", "TicketMachine").GetComponent<Dollhouse.Custom.Cinema.DHCCinemaTicketMachine>().thumbnails[1], Named("Cinema", "VideoScreen").GetComponent<MeshRenderer>().material.mainTexture);
            Tap("Cinema", "TicketMachine", 1.5f);
            // The printed ticket must sit at this exact path and have its collider enabled.
            Assert.Equal("Cinema/TicketMachine/TicketSlot/Ticket", Host.PathOf(Named("Cinema", "Ticket")));
            Assert.True(Named("Cinema", "Ticket").GetComponent<BoxCollider2D>().enabled);
        }

        // The film taken out and put back: the case closes on it (the socket's first child), and a drag after moves no camera.
        [Fact]
        public void TheFilmPutBackShowsInTheClosedCaseAndALaterDragLeavesTheCamera()
        {
            GoTo("Cinema");

            Drag("Cinema", "Film", "Microphone");
            Drag("Cinema", "Film", "CaseContainer");
            Tap("Cinema", "FilmCase");
            // FullFilm's renderer being enabled is what shows the film inside the closed case.
            Assert.True(Named("Cinema", "FullFilm").GetComponent<SpriteRenderer>().enabled);

            // Assert.Equal compares through Vector3's IEquatable Equals, which is exact per
            // component rather than the 1e-5 tolerance of ==. Any camera movement at all therefore
            // fails the check.
            Vector3 camera = Camera.main.transform.position;
            Drag("Cinema", "Microphone", "TicketMachine");
            Assert.Equal(camera, Camera.main.transform.position);
        }

        [Fact]
        public void TheMuseumTicketMachinePrintsOnTheThirdTapAndTheVolcanoErupts()
        {
            GoTo("Museum");

            Tap("Museum", "TicketMachine");
            Tap("Museum", "TicketMachine");
            // transform.Find with a bare name looks only at direct children, so the ticket must
            // appear directly under TicketSlot. After two taps it is absent; only the third tap
            // creates it.
            Assert.Null(Named("Museum", "TicketSlot").transform.Find("Ticket"));
            Tap("Museum", "TicketMachine");
            Assert.NotNull(Named("Museum", "TicketSlot").transform.Find("Ticket"));

            Tap("Museum", "Volcano");
            Assert.True(Named("Museum", "Lava").GetComponent<ParticleSystem>().isPlaying);
            // Once the volcano erupts, its own collider must be switched off.
            Assert.False(Named("Museum", "Volcano").GetComponent<BoxCollider2D>().enabled);
        }

        [Fact]
        public void TheGrandparentsTvFindsItsChannelsTheClockRingsAndTheLampLights()
        {
            GoTo("Grandparents");

            // Each TV tap gets 2.5 s. The first shows Channel1 playing; the second hides Channel1
            // and shows Channel2, so the channels are checked in order.
            Tap("Grandparents", "TV", 2.5f);
            Assert.True(Named("Grandparents", "Channel1").activeSelf && Playing("Grandparents", "Channel1", "Play"));
            Tap("Grandparents", "TV", 2.5f);
            Assert.False(Named("Grandparents", "Channel1").activeSelf);
            Assert.True(Named("Grandparents", "Channel2").activeSelf && Playing("Grandparents", "Channel2", "Play"));

            Tap("Grandparents", "Clock");
            Assert.True(Playing("Grandparents", "Clock", "Ring"));
            Tap("Grandparents", "Lamp");
            Assert.True(Playing("Grandparents", "Lamp", "On"));
            Assert.True(Named("Grandparents", "Lamp").GetComponent<SpriteRenderer>().enabled);
        }

        [Fact]
        public void ThePreschoolClockTicksAndTheHomeThingsAnswerClickReceiveAndSpawn()
        {
            // All three Preschool tests place the camera at location 1, the room's right end.
            GoTo("Preschool", 1f);

            Tap("Preschool", "WallClock");
            Assert.True(Playing("Preschool", "WallClock", "Tick"));

            Tap("Preschool", "NightLamp");
            Assert.Equal("NightLampOn", Named("Preschool", "NightLamp").GetComponent<SpriteRenderer>().sprite.name);

            Drag("Preschool", "Teddy", "Basket");
            Assert.Equal("Preschool/Basket/Teddy", Host.PathOf(Named("Preschool", "Teddy")));
            // The precision argument rounds both values to two decimals, so the teddy's Sprites
            // child must have an x scale that rounds to 0.65 once it is in the basket.
            Assert.Equal(0.65f, Named("Preschool", "Teddy").transform.Find("Sprites").localScale.x, 2);

            // The apple is not moved by this test: its starting parent Bowl and its Floor1 sorting
            // layer are what is checked.
            Assert.Equal("Preschool/Bowl/Apple", Host.PathOf(Named("Preschool", "Apple")));
            Assert.Equal("Floor1", Named("Preschool", "Apple").GetComponent<UnityEngine.Rendering.SortingGroup>().sortingLayerName);
        }

        [Fact]
        public void OpeningTheWardrobeOpensItsInsideAndClosingItClosesTheInnerDoor()
        {
            GoTo("Preschool", 1f);

            Tap("Preschool", "OuterDoor", 1.5f);
            Assert.True(Named("Preschool", "Wardrobe").GetComponent<BoxCollider2D>().enabled);
            Tap("Preschool", "InnerDoor", 1.5f);
            Assert.True(Playing("Preschool", "InnerDoor", "open1"));

            // Only the outer door is tapped again, this time with 2 s of play. The inner door must
            // still end in its close1 state.
            Tap("Preschool", "OuterDoor", 2f);
            Assert.True(Playing("Preschool", "InnerDoor", "close1"));
        }

        // The character (built in the living room) moved to stand in that room at x.
        static GameObject CharacterAt(float x)
        {
            // The character is moved by setting its position, with y fixed at 2.01 and z at 0; no
            // drag is used. The tests pass x 104 with the camera in the Cinema and x 201 in the
            // Preschool. Half a second of play follows before it is returned.
            GameObject character = Dollhouse.Start.HouseScene.Character;
            character.transform.position = new Vector3(x, 2.01f, 0f);
            TestGame.Run("wait 0.5");
            return character;
        }

        [Fact]
        public void TheMicrophoneInAHandSingsAgainAfterTheGameIsSaved()
        {
            GoTo("Cinema");
            GameObject character = CharacterAt(104f);
            Dollhouse.Custom.Cinema.DHEVoiceAmp microphone = Named("Cinema", "Microphone").GetComponent<Dollhouse.Custom.Cinema.DHEVoiceAmp>();

            // The microphone is dropped on the hand found at Sprites/RightHand. Its particle
            // system and its voiceIsPlaying flag must both be on after half a second.
            TestGame.Run("drag " + TestGame.At(microphone.transform.position) + " " + TestGame.At(character.transform.Find("Sprites/RightHand").position) + " 1", "wait 0.5");
            Assert.True(microphone.ps.isPlaying && microphone.voiceIsPlaying);

            // The same two checks must hold again after the pause command and 1.2 s of play.
            TestGame.Run("pause", "wait 1.2");
            Assert.True(microphone.ps.isPlaying && microphone.voiceIsPlaying);
        }

        [Fact]
        public void TheSwingStopsWhenTheCharacterOnItIsPutAwayOutOfView()
        {
            GoTo("Preschool", 1f);
            GameObject character = CharacterAt(201f);
            Dollhouse.Custom.DHCHomeSwingSeat swing = Named("Preschool", "Swing").GetComponent<Dollhouse.Custom.DHCHomeSwingSeat>();

            // The drag starts 1.5 units above the character's position and ends one unit above the
            // seat. Afterwards the swing must be tilted and its sound playing.
            TestGame.Run("drag " + TestGame.At(character.transform.position + Vector3.up * 1.5f) + " " + TestGame.At(Named("Preschool", "Seat").transform.position + Vector3.up) + " 1", "wait 0.5");
            Assert.True(swing.myObject.localEulerAngles.z != 0f && swing.soundController.IsPlaying);

            // The camera leaves for the Museum with no input on the swing. After 2 s the swing's z
            // angle must be exactly 0 and its sound stopped.
            DHCameraManager.Instance.GoToRoom("Museum", 0f);
            TestGame.Run("wait 2");
            Assert.Equal(0f, swing.myObject.localEulerAngles.z);
            Assert.False(swing.soundController.IsPlaying);
        }
    }
}
