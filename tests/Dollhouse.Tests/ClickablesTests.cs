/*
 * Exercises the house's clickable objects through taps, holds and drags. Checks rest on component
 * events and on the text log that TestGame.Output returns, where sounds appear as entries such as
 * "[audio] LampOn". Each test starts the house and builds commands from object positions with
 * TestGame.At. Tap wraps this for one path. Event handlers added by the tests record what fires
 * and in what order.
 */
using System.Collections.Generic;
using Dollhouse.Core;
using Dollhouse.Extensions;
using UnityEngine;
using Xunit;

namespace Dollhouse.Tests
{
    public class ClickablesTests
    {
        static string Tap(string path)
        {
            // Only the command text is returned. The caller runs it, so it can be paired with a
            // wait in Run or in Output.
            return "tap " + TestGame.At(TestGame.Find(path).transform.position);
        }

        [Fact]
        public void ATapSwitchesTheLampOnAndOffThroughItsEventsWithAClickOnRelease()
        {
            TestGame.StartHouse();
            GameObject lamp = TestGame.Find("LivingRoom/Lamp");
            DHClickableObject clickable = lamp.GetComponent<DHClickableObject>();
            List<string> events = new List<string>();
            // Handlers are attached before the tap, so the list keeps the order of events: down
            // must come before up, with nothing else between.
            clickable.OnPointerDown += (sender, position) => events.Add("down");
            clickable.OnPointerUp += (sender, position) => events.Add("up");

            string audio = TestGame.Output(Tap("LivingRoom/Lamp"), "wait 0.5");

            Assert.Equal(new[] { "down", "up" }, events);
            // After the first tap, the lamp's PlayMaker machine must rest in Released and its
            // animator must be in click. The log must hold both the switch sound and LampOn.
            Assert.Equal("Released", lamp.GetComponent<PlayMakerFSM>().ActiveStateName);
            Assert.True(lamp.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("click"));
            Assert.Contains("[audio] LampSwitch", audio);
            Assert.Contains("[audio] LampOn", audio);

            // A second tap returns the animator to Default and logs LampOff.
            audio = TestGame.Output(Tap("LivingRoom/Lamp"), "wait 0.5");

            Assert.True(lamp.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Default"));
            Assert.Contains("[audio] LampOff", audio);
        }

        [Fact]
        public void TheRadioSoundsOnDownHoldAndUpAndATapRunsTheToastersFrames()
        {
            TestGame.StartHouse();
            string radio = TestGame.At(TestGame.Find("LivingRoom/Radio").transform.position);

            // Down and up are sent as separate commands. The hold sound is checked as playing
            // during the 0.5 s press and as stopped after the release.
            string audio = TestGame.Output("down " + radio, "wait 0.5");
            Assert.Contains("[audio] RadioDown", audio);
            Assert.True(TestGame.Find("LivingRoom/Radio/sound_RadioHold").GetComponent<AudioSource>().isPlaying);

            audio = TestGame.Output("up " + radio, "wait 0.1");
            Assert.Contains("[audio] RadioUp", audio);
            Assert.False(TestGame.Find("LivingRoom/Radio/sound_RadioHold").GetComponent<AudioSource>().isPlaying);

            TestGame.Run(Tap("LivingRoom/Toaster"), "wait 0.5");
            // Half a second after the tap, Frame0 is hidden and Frame2 is shown.
            Assert.False(TestGame.Find("LivingRoom/Toaster/Frame0").activeSelf);
            Assert.True(TestGame.Find("LivingRoom/Toaster/Frame2").activeSelf);
        }

        [Fact]
        public void TheFridgeHandsOutItsFoodUntilItRunsOutAndAgainOnceFoodIsPutBack()
        {
            TestGame.StartHouse();
            DHClickSpawner fridge = TestGame.Find("LivingRoom/Fridge").GetComponent<DHClickSpawner>();
            List<string> spawned = new List<string>();
            int ranOut = 0, again = 0;
            fridge.OnDraggableSpawned += (sender, draggable) => spawned.Add(draggable.name);
            fridge.OnRanOutOfItems += sender => ranOut++;
            fridge.OnHaveItemsAgain += sender => again++;

            for (int i = 0; i < 4; i++)
                TestGame.Run(Tap("LivingRoom/Fridge"), "wait 1.1");
            Assert.Equal(new[] { "Apple", "Cheese", "Milk" }, spawned);
            Assert.Equal(1, ranOut);

            // The drag starts at the Counter child's position and ends on the fridge. Afterwards
            // the last spawned item must sit under the fridge's Pool, found by its name (Milk),
            // and be inactive. One have-items-again event must have fired, and DropFoods must have
            // played on an object under the fridge.
            string audio = TestGame.Output("drag " + TestGame.At(TestGame.Find("LivingRoom/Fridge/Counter").transform.position) + " " + TestGame.At(fridge.transform.position) + " 1", "wait 0.5");
            GameObject back = TestGame.Find("LivingRoom/Fridge/Pool/" + spawned[2]);
            Assert.False(back.activeSelf);
            Assert.Equal(1, again);
            Assert.Contains("[audio] DropFoods on LivingRoom/Fridge/", audio);

            // A further tap spawns again, so the list reaches 4, and the pooled object becomes
            // active in the hierarchy.
            TestGame.Run(Tap("LivingRoom/Fridge"), "wait 1.1");
            Assert.Equal(4, spawned.Count);
            Assert.True(back.activeInHierarchy);
        }

        [Fact]
        public void TheConstantSpawnerRefillsAnEmptiedBowlPlaceFromItsPoolOnItsTimer()
        {
            TestGame.StartHouse();
            Transform place = TestGame.Find("LivingRoom/FruitBowl/Place0").transform;
            GameObject pear = TestGame.Find("LivingRoom/FruitBowl/Place0/Pear");
            Assert.NotNull(TestGame.Find("LivingRoom/FruitBowl/Place1/Plum"));

            // The drag goes from Place0 to 2.6 right and 2.5 down over 0.5. DropFoods then plays
            // under GameManager, the pear is no longer under Place0, and no banana is there yet.
            string audio = TestGame.Output("drag " + TestGame.At(place.position) + " " + TestGame.At(place.position + new Vector3(2.6f, -2.5f)) + " 0.5", "wait 0.5");
            Assert.Contains("[audio] DropFoods on GameManager/", audio);
            Assert.NotEqual(place, pear.transform.parent);
            Assert.Null(TestGame.Find("LivingRoom/FruitBowl/Place0/Banana"));

            // Two seconds later the spawner has put a Banana into Place0, leaving the Pool with no
            // children.
            TestGame.Run("wait 2");
            Assert.NotNull(TestGame.Find("LivingRoom/FruitBowl/Place0/Banana"));
            Assert.Equal(0, TestGame.Find("LivingRoom/FruitBowl/Pool").transform.childCount);
        }

        [Fact]
        public void TheIntroPlaysInTheStartRoomAndTheRoomMusicCrossfadesAsTheCameraSlides()
        {
            // The delegate form of Output captures the log of starting the house itself, which
            // holds the intro sound.
            string audio = TestGame.Output(() => TestGame.StartHouse());
            Assert.Contains("[audio] ThisIsMyTown on GameManager/sound_ThisIsMyTown", audio);
            AudioSource[] music = TestGame.Find("LivingRoom").GetComponents<AudioSource>();
            Assert.Equal("LivingRoomMusic", music[0].clip.name);
            Assert.Equal("LivingRoomMusic2", music[1].clip.name);
            Assert.True(music[0].isPlaying && music[1].isPlaying);
            // Both music clips play at once, each with a volume inside 0.1 to 0.9.
            Assert.InRange(music[0].volume, 0.1f, 0.9f);
            Assert.InRange(music[1].volume, 0.1f, 0.9f);

            // A leftward drag from x 900 to x 100 moves the camera. After it, the first clip must
            // be stopped and the second playing at full volume 1.
            TestGame.Run("drag 900 600 100 600 1", "wait 0.5");

            Assert.False(music[0].isPlaying);
            Assert.True(music[1].isPlaying);
            Assert.Equal(1f, music[1].volume);
        }
    }
}
