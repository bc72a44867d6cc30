/*
 * Each test boots the game through the StandIn host, either with TestGame.StartHouse or with Setup
 * followed by Host.Boot. It then drives the game with text commands such as "wait 0.1" or "key S"
 * and checks what is left behind: the active scene, PlayerPrefs keys, a folder path, the Logger's
 * private set of mailed hashes, or objects in the scene. PlayerPrefs, the working directory,
 * environment variables and the Logger's set are shared by the whole process, so tests clear or
 * restore the parts they rely on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Dollhouse.Core;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Dollhouse.Tests
{
    // The loading scene and its expiry check, and the remaining parts: Logger, Randomizer,
    // KMeansPredominantColor, SerializationTest.
    public class LoadingTests
    {
        /// <summary>
        /// Walks up two folders from this source file's compile-time path, which CallerFilePath
        /// supplies, so tests/Dollhouse.Tests resolves to the repository root whatever the working
        /// directory is.
        /// </summary>
        static string Repo([CallerFilePath] string file = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
        }

        [Fact]
        public void TheLoadingSceneAsksForTheStoragePermissionBeforeLettingTheHouseIn()
        {
            TestGame.StartHouse();

            Assert.Equal("framework", SceneManager.GetActiveScene().name);
            // ASKED at 1 records that the permission prompt was answered during this first start.
            Assert.Equal(1, PlayerPrefs.GetInt("ASKED"));
            Assert.True(FrameworkAndroidPluginInterface.IsPermitted(FrameworkAndroidPluginInterface.AndroidPermission.WRITE_EXTERNAL_STORAGE));

            // The device keeps the grant: the next start asks nothing (an answer would set ASKED).
            PlayerPrefs.DeleteKey("ASKED");
            // Saves the deletion so the next start reads prefs without ASKED; its absence
            // afterwards shows that no prompt was answered.
            PlayerPrefs.Save();
            TestGame.StartHouse(TestGame.Data);
            Assert.Equal("framework", SceneManager.GetActiveScene().name);
            Assert.False(PlayerPrefs.HasKey("ASKED"));
        }

        [Fact]
        public void WithoutStandInDataTheSavesGoUnderTheDefaultFoldersAndroidData()
        {
            string cwd = Directory.GetCurrentDirectory();
            // Makes a new, empty temp folder named by a Guid in "N" form (32 hex digits, no
            // hyphens) and switches the process-wide working directory to it.
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dh-tests", Guid.NewGuid().ToString("N"))).FullName);
            try
            {
                TestGame.Setup();
                // Clearing STANDIN_DATA after Setup puts this boot on the default data root that
                // the expected path is built from.
                Environment.SetEnvironmentVariable("STANDIN_DATA", null);
                Host.Boot(0, typeof(DHGameManager).Assembly);
                Host.Wait(4f);
                Assert.Equal(Path.Combine(Settings.DataRoot, "Android", "data", "group.mytown"), DHGameManager.Instance.SharedFolder);
            }
            finally
            {
                // Runs even when an assert throws, because every test in the process shares the
                // working directory.
                Directory.SetCurrentDirectory(cwd);
            }
        }

        [Fact]
        public void PastTheCutOffTheGameQuitsAndEveryLaterStartQuitsToo()
        {
            TestGame.Setup();
            GameObject go = new GameObject("DisableGame");
            go.SetActive(false);
            // The component is added while its object is inactive, so its fields are set before
            // Unity runs its Awake or OnEnable on SetActive(true).
            DisableGame check = go.AddComponent<DisableGame>();
            check.year = 2020;
            check.month = 2;
            check.day = 30;
            go.SetActive(true);
            // Day 30 lies past the end of month 2, so it is brought back to 29, the length of
            // February in a leap year such as 2020.
            Assert.Equal(29, check.day);

            // The first start interrupted before its loop ran; the next one quits without waiting for a line.
            TestGame.StartHouse(TestGame.Data);
            StringReader input = new StringReader("wait 0.1");
            Host.RunLoop(input);

            // The input line is still unread, so the loop quit before taking any input.
            Assert.Equal("wait 0.1", input.ReadLine());
            Assert.Equal("Loading", SceneManager.GetActiveScene().name);
            Assert.Equal(1, PlayerPrefs.GetInt("Game_quit"));
        }

        [Fact]
        public void AnErrorIsMailedOffAndTheFailedAttemptStaysQuiet()
        {
            TestGame.StartHouse();
            // Reads Logger's private static errors set by reflection and empties it, since earlier
            // tests in this process may already have mailed the same messages.
            HashSet<uint> mailed = (HashSet<uint>)typeof(Logger).GetField("errors", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            mailed.Clear();

            // Logged as "TypeName: message"; the hash below is taken of that form with the
            // runtime's default NullReferenceException message.
            try { throw new NullReferenceException(); } catch (Exception e) { Debug.LogException(e); }
            Debug.LogError("services: a logged error");

            Assert.Contains(DHUtilities.Hash("NullReferenceException: Object reference not set to an instance of an object."), mailed);
            Assert.Contains(DHUtilities.Hash("services: a logged error"), mailed);
            // Execute still returning true shows that the host can run commands after the mailing
            // attempt.
            Assert.True(Host.Execute("wait 0.1"));
        }

        [Fact]
        public void KeySSerializesTheObjectAndKeyDReadsItBackAsACopy()
        {
            TestGame.StartHouse();

            TestGame.Run("key S", "key D", "wait 0.1");

            // Matches only objects whose whole path is SerializationTest, that is, objects at the
            // scene root; the second one is the copy that key D read back.
            GameObject[] tests = Host.AllGameObjects().Where(go => Host.PathOf(go) == "SerializationTest").ToArray();
            Assert.Equal(2, tests.Length);
            Assert.Equal("target", tests[1].transform.Find("Target").GetComponent<TextMesh>().text);
            Assert.NotNull(DHGameManager.Instance.gameCamera.GetComponent<DHCameraEffects>());
        }

        [Fact]
        public void TheRandomizerGivesEachNumberOnceUntilResetAndNeverTheSameTwiceSemiRandomly()
        {
            Randomizer unique = new Randomizer(new NumberRange { min = 1, max = 8 });
            Assert.Equal(Enumerable.Range(1, 8), Enumerable.Range(0, 8).Select(i => unique.getRandom()).OrderBy(n => n));
            // Assert.Throws matches the exact type, so the ninth draw must throw a plain Exception
            // and not a subclass.
            Assert.Throws<Exception>(() => unique.getRandom());
            unique.reset();
            Assert.InRange(unique.getRandom(), 1, 8);

            Randomizer semi = new Randomizer(0, 1);
            int last = semi.getSemi();
            // In the loop, last is read as the first argument before the assignment stores the new
            // draw, so each draw is compared with the one before it; with only 0 and 1 possible,
            // the draws must alternate.
            for (int i = 0; i < 20; i++)
                Assert.NotEqual(last, last = semi.getSemi());
        }

        [Fact]
        public void TheReadmeExampleFindsTheIconsPredominantColour()
        {
            string repo = Repo();

            // The 2x2 size is only a starting point; LoadImage resizes the texture to the PNG's
            // own dimensions.
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(Path.Combine(repo, "src/Start/ParseStore/icons/farm.png")));
            Color[] colors = KMeansPredominantColor.Compute(texture, 2);
            Color predominant = colors[colors.Length - 1];

            Assert.Equal(new Color32(90, 170, 60, 255), (Color32)predominant);
            Assert.Equal(new Color32(255, 255, 255, 255), (Color32)colors[0]);
        }
    }
}
