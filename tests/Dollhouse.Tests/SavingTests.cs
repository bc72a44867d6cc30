/*
 * A later start on the same data folder reads back the saves made on a pause. Each test makes its
 * own folder, changes the house with taps and drags, pauses, then restarts and checks the
 * hierarchy, states, sounds or files. Restart can run the program as another game through
 * DOLLHOUSE_GAME, which lets one game find characters that another saved in the shared folder.
 * Other tests cover a statics file cut short, the reset button deleting saves, and the lock file
 * being released when a save throws.
 */
using System;
using System.IO;
using Dollhouse.Core;
using Dollhouse.Extensions;
using Dollhouse.Start;
using UnityEngine;
using Xunit;

namespace Dollhouse.Tests
{
    public class SavingTests
    {
        /// <summary>
        /// Path prefix of the living room's saved hierarchy; the tests append object names to it.
        /// </summary>
        const string Living = "LivingRoom/SaveHierarchy/";

        // A data folder of the test's own, whose path names no game.
        static string NewData()
        {
            // Each call makes a new Guid, so no two tests share a folder.
            return Path.Combine(Path.GetTempPath(), "saving-tests", Guid.NewGuid().ToString("N"));
        }

        // The program started again on the same data folder, as the game named (the start reads DOLLHOUSE_GAME).
        static DHGameManager Restart(string data, string game = null)
        {
            // The variable is set only for this start and cleared in finally, even when the start
            // throws, so later starts run as the default game.
            Environment.SetEnvironmentVariable("DOLLHOUSE_GAME", game);
            try
            {
                return TestGame.StartHouse(data);
            }
            finally
            {
                Environment.SetEnvironmentVariable("DOLLHOUSE_GAME", null);
            }
        }

        static void Tap(string path)
        {
            TestGame.Run("tap " + TestGame.At(TestGame.Find(path).transform.position), "wait 1");
        }

        // Picks the object up, holds it at the world point and lets it go there.
        static void Move(Transform what, Vector3 to)
        {
            // Presses a tenth of a unit above the object's position, waits, moves to the target,
            // waits again and releases there; the final 1.5-second wait comes before any check.
            TestGame.Run("down " + TestGame.At(what.position + new Vector3(0f, 0.1f)), "wait 0.3", "move " + TestGame.At(to), "wait 0.5", "up " + TestGame.At(to), "wait 1.5");
        }

        [Fact]
        public void TheGirlOnTheSofaTheBallOnTheShelfAndALampSwitchedOnAreSoAfterAPauseAndARestart()
        {
            string data = NewData();
            TestGame.StartHouse(data);
            Move(HouseScene.Character.transform, TestGame.Find(Living + "Sofa/SitArea").transform.position);
            Move(TestGame.Find(Living + "Floor/Ball").transform, TestGame.Find(Living + "Shelf").transform.position + Vector3.up);
            Tap(Living + "WallLamp");
            // The checks after the restart depend on this pause having saved.
            TestGame.Run("pause");

            Restart(data);

            DHECharacterController girl = TestGame.Find(Living + "Sofa/SitArea/Girl").GetComponent<DHECharacterController>();
            Assert.Equal(CharState.Sitting, girl.charState);
            Assert.NotNull(TestGame.Find(Living + "Sofa/SitArea/Girl/Sprites/Head").GetComponent<SpriteRenderer>().sprite);
            // The ball, now a child of the shelf, must sit at about y = 5.85, checked to one
            // decimal.
            Assert.Equal(5.85f, TestGame.Find(Living + "Shelf/Ball").transform.position.y, 1);
            Assert.True(TestGame.Find(Living + "WallLamp/Light").GetComponent<SpriteRenderer>().enabled);
        }

        [Fact]
        public void TheStaticSaversBringBackAGrownPlantAnOpenCupboardAndTwinBlinds()
        {
            string data = NewData();
            TestGame.StartHouse(data);
            Tap("LivingRoom/Plant");
            Tap("LivingRoom/Cupboard");
            Tap("LivingRoom/BlindsLeft");
            TestGame.Run("pause");

            Restart(data);

            Assert.Equal(1.5f, TestGame.Find("LivingRoom/Plant/Leaves").transform.localScale.x, 2);
            Assert.True(TestGame.Find("LivingRoom/Cupboard/Open").activeSelf);
            // Tapping the left blinds also set the right ones, and a second tap after the restart
            // moves them on to Blinds0.
            Assert.True(TestGame.Find("LivingRoom/BlindsRight/Blinds2").activeSelf);
            Tap("LivingRoom/BlindsLeft");
            Assert.True(TestGame.Find("LivingRoom/BlindsRight/Blinds0").activeSelf);

            // Saved by a version with one saver fewer: the ones it has come back.
            TestGame.Run("pause");
            string statics = Path.Combine(DHGameManager.Instance.SharedFolder, DHGameManager.Instance.GameName, DHSharing.STATICS_FILENAME);
            byte[] saved = File.ReadAllBytes(statics);
            int last = 0;
            // Walks the file as records, each with an 8-byte header whose int at offset 4 is the
            // length of what follows; last ends at the start of the final record. For payloads of
            // 10 and 20 bytes, at goes 0, 18, 46, and last ends as 18.
            for (int at = 0; at < saved.Length; at += 8 + BitConverter.ToInt32(saved, at + 4))
                last = at;
            // Keeps only the bytes before the final record.
            File.WriteAllBytes(statics, saved[..last]);
            Restart(data);
            Assert.Equal(1.5f, TestGame.Find("LivingRoom/Plant/Leaves").transform.localScale.x, 2);
        }

        // The names of the clips that play now among the given ones.
        static string Playing(params string[] clips)
        {
            // Joins the names of the matching playing sources with spaces; the result is an empty
            // string when none play.
            string playing = "";
            foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
                if (source.isPlaying && Array.IndexOf(clips, source.clip.name) >= 0)
                    playing += source.clip.name + " ";
            return playing.Trim();
        }

        // The sound controllers saved under the car, the cassette and the fire wake up silent; the car still plays
        // its sound when it drives.
        [Fact]
        public void AfterARestartTheSoundsSavedWithTheirThingsWaitUntilTheyArePlayed()
        {
            string data = NewData();
            TestGame.StartHouse(data);
            TestGame.Run("pause");

            Restart(data);
            TestGame.Run("tap " + TestGame.At(TestGame.Find("LivingRoom/NavigatorToKitchen").transform.position), "wait 1");
            // After the restart, and once in the kitchen, none of the three saved sounds may be
            // playing.
            Assert.Equal("", Playing("CarMoving", "CassetteMusic", "FireCrackle"));

            // Driving the toy car is what must start its CarMoving sound.
            Move(TestGame.Find("Kitchen/SaveHierarchy/Floor/ToyCar").transform, new Vector3(40f, 1f));
            Assert.Equal("CarMoving", Playing("CarMoving"));
        }

        [Fact]
        public void TheResetButtonDeletesTheSavesAndTheNextStartPlaysTheResetSound()
        {
            string data = NewData();
            DHGameManager game = TestGame.StartHouse(data);
            Tap("LivingRoom/Cupboard");
            // Pausing and resuming writes Other.data, whose presence is checked before the reset.
            TestGame.Run("pause", "resume", "wait 1");
            string saved = Path.Combine(game.SharedFolder, DHGameManager.Instance.GameName, "Other.data");
            Assert.True(File.Exists(saved));

            TestGame.Run("tap 1220 660", "wait 0.5");

            Assert.False(File.Exists(saved));
            Assert.True(TestGame.Find("GameManager/sound_Reset").GetComponent<AudioSource>().isPlaying);
            Assert.False(TestGame.Find("LivingRoom/Cupboard/Open").activeSelf);
        }

        [Fact]
        public void AGirlSavedByOneGameIsFoundByAnotherWhereHerBearThrownAwayGoesBackThroughTheRestoreFolder()
        {
            string data = NewData();
            DHGameManager house = TestGame.StartHouse(data);
            // The bear is dropped into the girl's right hand, so it is saved along with her.
            Move(TestGame.Find(Living + "Floor/Bear").transform, TestGame.Find(Living + "Floor/Girl/Sprites/RightHand").transform.position);
            TestGame.Run("pause");

            DHGameManager town = Restart(data, "town");
            // Run as town, the program uses the same shared folder as house, which is how it can
            // find the girl that house saved.
            Assert.Equal(house.SharedFolder, town.SharedFolder);
            TestGame.Run("tap 1216 576", "wait 2", "key Escape", "wait 1.5", "tap 80 660", "wait 1");
            Transform visitor = TestGame.Find("BottomMenu/objects/Girl").transform;
            Assert.Equal("house", visitor.GetComponent<DHShareItem>().shareInformations.originGame);
            Transform bear = visitor.Find("Sprites/RightHand/Bear");
            TestGame.Run("tap " + TestGame.At(visitor.position + new Vector3(0f, 1.5f)), "wait 0.5", "tap 640 500", "wait 1");
            Move(bear, TestGame.Find(Living + "TrashCan").transform.position);
            // Throwing the bear away must write a prefab under the house game's Restore folder
            // inside the shared folder.
            Assert.True(File.Exists(Path.Combine(town.SharedFolder, "house", "Restore", "house_1231.prefab")));
            TestGame.Run("pause");

            Restart(data, "town"); // its next start keeps her in its room, without the bear ("town" stands in "group.mytown")
            DHShareItem girl = DHShareItem.shareItems.Find(i => i.IsCharacter && i.shareInformations.originGame == "house");
            Assert.Equal("Floor", girl.transform.parent.name);
            Assert.Null(girl.transform.Find("Sprites/RightHand/Bear"));

            // Started as house again, the bear must be back on the living room floor at its
            // position.
            Restart(data);
            Assert.Equal(new Vector3(5.5f, 2.3f, 0f), TestGame.Find(Living + "Floor/Bear").transform.position);
            // with sharing off, a load takes the game's own characters alone
            Assert.DoesNotContain(DHSharing.Instance.LoadSharableObjects(false), c => c.GetComponent<DHShareItem>().shareInformations.originGame == "town");
        }

        [Fact]
        public void ASaveThatThrowsLetsGoOfTheLockFile()
        {
            DHGameManager game = TestGame.StartHouse(NewData());
            // With Unsaved on the kitchen hierarchy, saving that room throws during the pause.
            TestGame.Find("Kitchen/SaveHierarchy").AddComponent<Unsaved>();

            TestGame.Run("pause");

            // Opening with FileShare.None throws if any handle on the lock file is still open, so
            // opening it without an error is this test's check.
            new FileStream(Path.Combine(game.SharedFolder, "LockFile.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        // A component that no serializer handles, so that PrefabSerializer throws while saving its room.
        public class Unsaved : MonoBehaviour
        {
        }
    }
}
