/*
 * Boots the house through TestGame on a fresh temporary data folder seeded with the repository's
 * store JSON, then checks the cross-promotion flow end to end. The start-up chain writes this
 * device's row, picks a promoted game and orders the games list, and tapped buttons or the banner
 * open the promo screen. Tapping an icon for a game that is not installed asks a parental-gate sum
 * before the store link, and a restart without the store folder falls back on the cached list.
 * Taps are built from a component's transform position, and waits poll frames because the store
 * answers on other threads.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Dollhouse.Core;
using Newtonsoft.Json.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zalmera;

namespace Dollhouse.Tests
{
    // The start-up chain, the Parse store, the cross-promo screen, the parental gate and the popups, on the
    // store data of src/Start/ParseStore.
    public class ServicesTests
    {
        /// <summary>
        /// Path prefix shared by Icon and the icon-count check, so the screen's hierarchy is named
        /// in one place.
        /// </summary>
        const string Screen = "UICanvasMainScene/ScreenCrossPromo";

        /// <summary>
        /// CallerFilePath fills file with this source file's path at compile time, and two levels
        /// up from tests/Dollhouse.Tests is the repository root, so the store folder resolves
        /// wherever the tests run from.
        /// </summary>
        static string Repo([CallerFilePath] string file = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
        }

        // A data folder holding a copy of the store data, its icon links made absolute (they are relative to
        // the repository, where the game is run from).
        static string DataWithStore()
        {
            // A new GUID folder per call keeps tests from seeing each other's store writes.
            string data = Path.Combine(Path.GetTempPath(), "dh-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(data, "parse"));
            // Only *.json files are copied, and the link rewrite is a plain text replace, so every
            // occurrence of the prefix in a file changes.
            foreach (string file in Directory.GetFiles(Path.Combine(Repo(), "src", "Start", "ParseStore"), "*.json"))
                File.WriteAllText(Path.Combine(data, "parse", Path.GetFileName(file)), File.ReadAllText(file).Replace("file://src/", "file://" + Repo() + "/src/"));
            return data;
        }

        // The store answers on other threads: frames run until the condition holds.
        static void WaitFor(Func<bool> condition)
        {
            // At most 200 rounds of 0.1 s game time (about 20 s); the 5 ms real sleep gives the
            // store threads wall-clock time that Host.Wait alone does not.
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Host.Wait(0.1f);
                System.Threading.Thread.Sleep(5);
            }
            // Checked once more so that a timeout fails the test instead of returning quietly.
            Assert.True(condition());
        }

        static UICanvasMainScene StartWithStore(string data = null)
        {
            // With no folder given a new store copy is made; passing TestGame.Data restarts on the
            // existing folder, which Setup then keeps. The active banner is taken as the sign that
            // the start-up chain has finished.
            TestGame.StartHouse(data ?? DataWithStore());
            WaitFor(() => UICanvasMainScene.Instance.popUpBanner.Active);
            return UICanvasMainScene.Instance;
        }

        static string Tap(Component ui)
        {
            // The int casts truncate, so a position of 640.9 taps pixel 640.
            return "tap " + (int)ui.transform.position.x + " " + (int)ui.transform.position.y;
        }

        static UIIconCrossPromo Icon(int gameID)
        {
            // Icons are matched to games by sibling index into GetGamesList, so icon order must
            // follow list order; First throws when no icon has the id.
            return TestGame.Find(Screen + "/ScrollView/Container/BottomContent").GetComponentsInChildren<UIIconCrossPromo>()
                .First(icon => ParseManager.instance.GetGamesList[icon.transform.GetSiblingIndex()].gamesIDData.gameID == gameID);
        }

        [Fact]
        public void TheStartUpChainRegistersThisDeviceAndFetchesTheCrossPromotion()
        {
            UICanvasMainScene canvas = StartWithStore();

            // Reads back games.json from the test's own copy, where the store wrote this device's
            // row; Single fails if the game 1 row is missing or repeated.
            JObject row = JArray.Parse(File.ReadAllText(Path.Combine(TestGame.Data, "parse", "games.json")))
                .OfType<JObject>().Single(r => (int)r["game_id"] == 1);
            Assert.Equal("standin-com.dollhouse.house", (string)row["user_id"]);
            Assert.Equal("not_recognized", (string)row["cracked"]);
            Assert.Equal(2, ParseManager.instance.PromoGame.gamesIDData.gameID);
            // The promoted game 2 still appears among the listed games, in the order 4, 2, 3.
            Assert.Equal(new[] { 4, 2, 3 }, ParseManager.instance.GetGamesList.Select(g => g.gamesIDData.gameID));
            Assert.True(ParseManager.instance.GetGamesList[0].gamesIDData.isInstalled);
            Assert.True(TestGame.Find("UICanvasMainScene/ShowCrossPromoButton").activeSelf);
            // The width checks that the banner sprite is the image from the store's linked file.
            Assert.Equal(16, canvas.popUpBanner.bannerBtn.imgBanner.sprite.texture.width);
        }

        [Fact]
        public void TheCrossPromoScreenOpensFromTheButtonsAndTheBannerShowingThePromotedGameAndTheOthers()
        {
            UICanvasMainScene canvas = StartWithStore();

            // Each of the three entry points must open the screen and Escape must close it again;
            // the button name is passed as the assert message so a failure says which one.
            foreach (string button in new[] { "CrossPromoInGameButton", "ShowCrossPromoButton", "PopUpBanner/Banner" })
            {
                TestGame.Run(Tap(TestGame.Find("UICanvasMainScene/" + button).transform), "wait 0.5");
                Assert.True(canvas.screenCrossPromo.Active, button);
                TestGame.Run("key Escape", "wait 0.1");
                Assert.False(canvas.screenCrossPromo.Active, button);
            }
            // Reopened so the contents can be inspected.
            TestGame.Run(Tap(TestGame.Find("UICanvasMainScene/CrossPromoInGameButton").transform), "wait 0.5");

            Assert.Equal(16, canvas.screenCrossPromo.topContent.icon.imgIcon.sprite.texture.width);
            // Enumerable.Range(2, 3) yields 2, 3 and 4, so all three listed games must show the
            // loaded image.
            Assert.Equal(3, Enumerable.Range(2, 3).Count(id => Icon(id).imgIcon.sprite.texture.width == 16));
            Assert.True(Icon(4).imgCheckMark.gameObject.activeSelf);
            // The downloaded icon is also cached in persistentDataPath as an xml and a png pair.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "mtg_game_icon_0.xml")));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "mtg_game_icon_0.png")));
        }

        [Fact]
        public void TheParentalGateAsksASumAgainOnAWrongAnswerAndOpensTheStoreLinkOnTheRightOne()
        {
            UICanvasMainScene canvas = StartWithStore();
            TestGame.Run(Tap(TestGame.Find("UICanvasMainScene/CrossPromoInGameButton").transform), "wait 0.5");

            // Game 2 is not installed, so the tap goes to the parental gate.
            TestGame.Run(Tap(Icon(2)), "wait 0.5");
            UIMathBoard board = canvas.screenParentalControl.mathBoard;
            Assert.True(canvas.screenParentalControl.Active);
            Assert.False(board.txtTryAgain.enabled);
            // A wrong answer first, which must show the try-again text and leave the board open.
            TestGame.Run(Tap(board.txtBtnAnswers.First(b => !b.isCorrect)), "wait 0.5");
            Assert.True(board.txtTryAgain.enabled);

            // Indexes 0 and 1 hold the addends only when the first number is followed directly by
            // '+'; for example "3+4 = ?" splits into 3, 4, = and ?.
            string[] sum = board.txtQuestion.text.Split('+', ' ');
            UITextButton right = board.txtBtnAnswers.Single(b => b.isCorrect);
            Assert.Equal(int.Parse(sum[0]) + int.Parse(sum[1]), int.Parse(right.txt.text));
            // The three answer buttons must all show different numbers.
            Assert.Equal(3, board.txtBtnAnswers.Select(b => b.txt.text).Distinct().Count());
            // Output captures the console, where the host prints the opened url.
            string output = TestGame.Output(Tap(right), "wait 0.5");

            Assert.Contains("[url] https://app.appsflyer.com/com.dollhouse.farm?pid=com.dollhouse.farm&c=icon&af_sub1=", output);
            Assert.False(canvas.screenParentalControl.Active);
        }

        [Fact]
        public void WithoutTheStoreTheCachedListIsShownWithoutPromotingAnInstalledGameOfflineATapSaysSo()
        {
            StartWithStore();
            TestGame.Run(Tap(TestGame.Find("UICanvasMainScene/CrossPromoInGameButton").transform), "wait 0.5");
            // Deleting the store folder after a first run leaves the game's own cache as the only
            // source of the list.
            Directory.Delete(Path.Combine(TestGame.Data, "parse"), true);

            TestGame.StartHouse(TestGame.Data);
            // Waits on the button rather than the banner.
            WaitFor(() => TestGame.Find("UICanvasMainScene/ShowCrossPromoButton").activeSelf);
            UICanvasMainScene canvas = UICanvasMainScene.Instance;
            // Game 2 is still promoted, now taken from the cached list.
            Assert.Equal(2, ParseManager.instance.PromoGame.gamesIDData.gameID);
            TestGame.Run(Tap(TestGame.Find("UICanvasMainScene/CrossPromoInGameButton").transform), "wait 0.5");

            // The host reads these variables as the installed packages and the offline flag; they
            // are cleared in finally so that later tests run online with nothing installed.
            Environment.SetEnvironmentVariable("STANDIN_PACKAGES", "com.dollhouse.family");
            Environment.SetEnvironmentVariable("STANDIN_OFFLINE", "1");
            try
            {
                // Installed game 4 is launched directly instead of going through the gate.
                Assert.Contains("[android] startActivity com.dollhouse.family", TestGame.Output(Tap(Icon(4)), "wait 0.5"));
                // A game that is not installed, tapped while offline, shows the message popup
                // instead of the gate.
                TestGame.Run(Tap(Icon(3)), "wait 0.5");
            }
            finally
            {
                Environment.SetEnvironmentVariable("STANDIN_OFFLINE", null);
                Environment.SetEnvironmentVariable("STANDIN_PACKAGES", null);
            }
            Assert.True(canvas.popUpMessage.Active);
            Assert.False(canvas.screenParentalControl.Active);
            TestGame.Run(Tap(canvas.popUpMessage.btnOk), "wait 0.5");
            Assert.False(canvas.popUpMessage.Active);
        }

        [Fact]
        public void TheBannerShowsInTheStartRoomAndHidesInTheOthers()
        {
            UICanvasMainScene canvas = StartWithStore();

            // At turns the navigator's world position into the screen pixel that tap expects.
            TestGame.Run("tap " + TestGame.At(TestGame.Find("LivingRoom/NavigatorToKitchen").transform.position), "wait 1");
            Assert.Equal("Kitchen", DHCameraManager.Instance.CurrentRoom.RoomName);
            Assert.False(canvas.popUpBanner.Active);

            // Escape returns to the start room, where the banner shows again.
            TestGame.Run("key Escape", "wait 1");
            Assert.True(canvas.popUpBanner.Active);
        }

        [Fact]
        public void AfterTwoBuilderRoundTripsTheOneMainCanvasListsTheGamesAndHidesTheBannerOutsideTheStartRoom()
        {
            StartWithStore();
            for (int trip = 0; trip < 2; trip++)
            {
                // Each pass taps fixed screen pixels into the builder and back, then waits for the
                // banner to show that the house has run its chain again.
                TestGame.Run("tap 1080 660", "wait 2", "tap 1200 180", "wait 4");
                WaitFor(() => UICanvasMainScene.Instance.popUpBanner.Active);
            }

            // Exactly one canvas and one builder button must survive the repeated scene loads.
            Assert.Single(Host.AllGameObjects(), go => go.name == "UICanvasMainScene");
            Assert.Single(Host.AllGameObjects(), go => go.name == "CharacterBuilderButton");
            TestGame.Run(Tap(TestGame.Find("UICanvasMainScene/CrossPromoInGameButton").transform), "wait 0.5");
            // Inactive icons are counted too, so duplicates left by the reloads would raise the
            // count above three.
            Assert.Equal(3, TestGame.Find(Screen + "/ScrollView/Container/BottomContent").GetComponentsInChildren<UIIconCrossPromo>(true).Length);
            Assert.Equal(3, Enumerable.Range(2, 3).Count(id => Icon(id).imgIcon.sprite.texture.width == 16));
            TestGame.Run("key Escape", "wait 0.1", "tap " + TestGame.At(TestGame.Find("LivingRoom/NavigatorToKitchen").transform.position), "wait 1");
            Assert.False(UICanvasMainScene.Instance.popUpBanner.Active);
        }

        [Fact]
        public void WithoutAStoreThereIsNoCrossPromotion()
        {
            // With no folder given, Setup makes an empty data folder with no store files.
            TestGame.StartHouse();
            TestGame.Run("wait 1");

            Assert.Null(ParseManager.instance.PromoGame);
            Assert.False(UICanvasMainScene.Instance.popUpBanner.Active);
            Assert.False(TestGame.Find("UICanvasMainScene/ShowCrossPromoButton").activeSelf);
        }

        [Fact]
        public void TheUpdateDialogTakesNewImagesAndTheNotificationKeepsItsGameForGeneral()
        {
            TestGame.StartHouse();

            Texture2D texture = new Texture2D(64, 32);
            // Setting the image must replace the Yes button's sprite without showing the dialog.
            UpdateDialog.instance.SetYesImage(texture);
            Assert.Same(texture, UpdateDialog.instance.YesButton.GetComponent<Image>().sprite.texture);
            Assert.False(UpdateDialog.instance.gameObject.activeSelf);

            // Set before scene 1 loads, so the check shows that the game id outlives the scene
            // change.
            Notification.Instance.gameID = new games_id { Interstitials_android = new[] { "farm" } };
            UnityEngine.SceneManagement.SceneManager.LoadScene(1);
            TestGame.Run("wait 0.1");
            Assert.Equal(new[] { "farm" }, General.GetInterstitialList(Notification.Instance.gameID));
        }
    }
}
