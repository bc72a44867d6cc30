/*
 * Checks PlayMaker state machines on museum objects: a music box, a fossil, a display case and a
 * spotlight. Each test starts the house with the camera in the museum and taps or drags objects
 * found by name under the Museum path. It then reads the FSM's active state and named variables,
 * or the sounds and particles the FSM drives. The last test saves by pausing and quitting, then
 * starts again on the same data folder to check that states and variables come back.
 */
using System;
using System.IO;
using Dollhouse.Core;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

namespace Dollhouse.Tests
{
    public class PlayMakerTests
    {
        // The house started (on that data folder) with the camera in the museum.
        static void StartInMuseum(string data = null)
        {
            TestGame.StartHouse(data);
            DHSaveManager.Instance.dailyGifts.CollectDay();
            DHCameraManager.Instance.GoToRoom("Museum", 0f);
            TestGame.Run("wait 0.2");
        }

        // An object of that name in the museum, wherever a drag or a socket put it.
        static GameObject Named(string name)
        {
            // Returns the first match in AllGameObjects order, or null when none exists.
            foreach (GameObject go in StandIn.Host.AllGameObjects())
                if (go.name == name && StandIn.Host.PathOf(go).StartsWith("Museum/"))
                    return go;
            return null;
        }

        static Fsm FsmOf(string name)
        {
            return Named(name).GetComponent<PlayMakerFSM>().Fsm;
        }

        static void Tap(string name)
        {
            TestGame.Run("tap " + TestGame.At(Named(name).transform.position), "wait 1");
        }

        // Drags the object into the display case, dropping it that far right of the case's middle.
        static void IntoCase(string name, float dx = 0f)
        {
            // The drop point is the case's position moved dx along x; TestGame.At turns both
            // points into screen coordinates, and the 2-second wait follows the drop.
            TestGame.Run("drag " + TestGame.At(Named(name).transform.position) + " " + TestGame.At(Named("DisplayCase").transform.position + new Vector3(dx, 0f)) + " 1", "wait 2");
        }

        [Fact]
        public void ATapPlaysTheMusicBoxThroughItsFsmAndAnotherStopsTheMelodyByItsId()
        {
            StartInMuseum();
            Fsm fsm = FsmOf("MusicBox");

            Tap("MusicBox");

            Assert.Equal("Playing", fsm.ActiveStateName);
            Assert.True(Named("sound_MusicBoxMelody").GetComponent<AudioSource>().isPlaying);
            Assert.True(Named("Glitter").GetComponent<ParticleSystem>().isPlaying);
            Assert.Equal(0.33f, fsm.Variables.Get<FsmFloat>("hue").Value);
            // The expected colour is built from hue with saturation 0.6 and value 1.
            Assert.Equal(Color.HSVToRGB(0.33f, 0.6f, 1f), fsm.Variables.Get<FsmColor>("color").Value);
            Assert.Equal(0.25f, Named("DancerA").transform.localPosition.x, 3);
            Assert.Equal(new Vector3(132.8f, 2.5f, -1f), fsm.Variables.Get<FsmVector3>("spot").Value);
            // span must equal the length of (1.8, 3.5), about 3.936, compared to three decimals.
            Assert.Equal(new Vector2(1.8f, 3.5f).magnitude, fsm.Variables.Get<FsmFloat>("span").Value, 3);
            Assert.Equal(1, fsm.Variables.Get<FsmInt>("solo").Value);

            Tap("MusicBox");

            Assert.Equal("Off", fsm.ActiveStateName);
            Assert.False(Named("sound_MusicBoxMelody").GetComponent<AudioSource>().isPlaying);
            Assert.False(Named("Notes").GetComponent<ParticleSystem>().isPlaying);
            Assert.False(Named("Glitter").GetComponent<ParticleSystem>().isPlaying);
        }

        [Fact]
        public void TheDisplayCaseRefusesTheRockAndTheDustyFossilUntilATapCleansIt()
        {
            StartInMuseum();
            DHSocket display = Named("DisplayCase").GetComponent<DHSocket>();

            // Dropped to either side of the case's middle, the dusty fossil and the rock are both
            // refused, so the case stays empty.
            IntoCase("Fossil", -0.4f);
            IntoCase("Rock", 0.4f);
            Assert.Equal(0, display.Count);

            // The tap puts the fossil into its Clean state, after which the same drag is accepted.
            Tap("Fossil");
            IntoCase("Fossil");

            Assert.Equal("Clean", FsmOf("Fossil").ActiveStateName);
            Assert.Same(Named("Fossil").GetComponent<DHDraggableObject>(), display.FirstChild);
        }

        [Fact]
        public void TheSpotlightFsmHearsTheCaseReceiveAndLoseTheFossil()
        {
            StartInMuseum();
            Fsm fsm = FsmOf("Spotlight");
            Tap("Fossil");

            IntoCase("Fossil");

            Assert.Equal("Lit", fsm.ActiveStateName);
            Assert.Same(Named("Fossil").GetComponent<DHDraggableObject>(), fsm.Variables.Get<FsmObject>("exhibit").Value);
            // The spotlight must move to the fossil's x.
            Assert.Equal(Named("Fossil").transform.position.x, Named("Spotlight").transform.position.x, 3);

            // Dragging the fossil out to the world point (131, 3), away from the case, takes it
            // out and turns the spotlight Dark.
            TestGame.Run("drag " + TestGame.At(Named("Fossil").transform.position) + " " + TestGame.At(new Vector3(131f, 3f)) + " 1", "wait 2");
            Assert.Equal("Dark", fsm.ActiveStateName);
        }

        [Fact]
        public void AFsmKeepsItsVariablesAndStateAcrossAPauseAndARestart()
        {
            // The test uses a data folder of its own, so the second start reads only what this one
            // saved.
            string data = Path.Combine(Path.GetTempPath(), "playmaker-tests", Guid.NewGuid().ToString("N"));
            StartInMuseum(data);
            Tap("MusicBox");
            Tap("Fossil");
            TestGame.Run("pause", "quit");

            TestGame.StartHouse(data);

            Fsm fsm = FsmOf("MusicBox");
            Assert.Equal("Playing", fsm.ActiveStateName);
            Assert.Equal(new[] { 0.33f, 0.66f, 0f }, new[] { fsm.Variables.Get<FsmFloat>("hue").Value, fsm.Variables.Get<FsmFloat>("hue2").Value, fsm.Variables.Get<FsmFloat>("hue3").Value });
            Assert.True(Named("sound_MusicBoxMelody").GetComponent<AudioSource>().isPlaying);
            Assert.Equal("Clean", FsmOf("Fossil").ActiveStateName);
        }
    }
}
