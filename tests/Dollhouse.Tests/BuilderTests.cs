/*
 * Drives the character builder through its canvas controls and checks the characters it edits.
 * Most tests boot the CharacterBuilder scene directly through StartBuilderWithACharacter. That
 * helper sets up the game, boots the scene found by name in the game's assembly, waits a second
 * and taps New. Two tests start in the house instead, open the builder with a tap at fixed screen
 * coordinates, and leave through Exit with 4 s for the scene change. The helpers find controls
 * under BuilderCanvas/BuilderUI and a character's parts under its Sprites child. Named returns the
 * first object of a name anywhere in the world, or null.
 */
using System.IO;
using System.Linq;
using Dollhouse.Core;
using Dollhouse.Extensions;
using Dollhouse.Start;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Dollhouse.Tests
{
    public class BuilderTests
    {
        /// <summary>
        /// The path at which New's character is found. Clones are looked up by appending " Clone"
        /// to it.
        /// </summary>
        const string NewCharacter = "Stage/AllCharacters/New Female Teenager";

        // The start opening the builder directly, with one new character made by its New button.
        static GameObject StartBuilderWithACharacter()
        {
            TestGame.Setup();
            Host.Boot(Game.SceneIndex("CharacterBuilder"), typeof(Game).Assembly);
            Host.Wait(1f);
            Tap("New");
            return TestGame.Find(NewCharacter);
        }

        // A tap on a control of the builder's canvas; dx from its centre (an enumerator's right end is at +110).
        static void Tap(string control, float dx = 0f)
        {
            Vector3 at = TestGame.Find("BuilderCanvas/BuilderUI/" + control).transform.position;
            // Each tap gets 0.2 s of play, so the builder has applied it before the next tap or
            // assert.
            TestGame.Run("tap " + (at.x + dx) + " " + at.y, "wait 0.2");
        }

        static string Sprite(GameObject character, string part)
        {
            return character.transform.Find("Sprites/" + part).GetComponent<SpriteRenderer>().sprite.name;
        }

        static string Text(string control)
        {
            return TestGame.Find("BuilderCanvas/BuilderUI/" + control).GetComponent<Text>().text;
        }

        static GameObject Named(string name)
        {
            return Host.AllGameObjects().FirstOrDefault(go => go.name == name);
        }

        [Fact]
        public void TheHouseButtonOpensTheBuilderAndExitBringsBackTheHouseAsItWas()
        {
            TestGame.StartHouse();
            GameObject ball = Named("Ball");
            // The ball is put on the sofa's SitArea first, so the check after Exit can show the
            // house came back with it still there.
            TestGame.Run("drag " + TestGame.At(ball.transform.position) + " " + TestGame.At(TestGame.Find("LivingRoom/SaveHierarchy/Sofa/SitArea").transform.position) + " 1", "wait 2");
            Assert.Equal("SitArea", ball.transform.parent.name);

            // This tap must switch the active scene to CharacterBuilder within 2 s.
            TestGame.Run("tap 1080 660", "wait 2");
            Assert.Equal("CharacterBuilder", SceneManager.GetActiveScene().name);

            Tap("Exit");
            TestGame.Run("wait 4");
            Assert.Equal("framework", SceneManager.GetActiveScene().name);
            // The ball is looked up by name again, so the check holds whether the house kept the
            // old object or rebuilt it.
            Assert.Equal("SitArea", Named("Ball").transform.parent.name);
        }

        [Fact]
        public void ANewCharacterStepsItsTraitsTakesAJoystickNudgeAndATypedName()
        {
            GameObject character = StartBuilderWithACharacter();
            Assert.Equal(BuilderScene.SelectedPosition, character.transform.position);

            // A tap 110 to the right steps the enumerator one value: Hair then shows HairBraids
            // and Head shows HeadOval.
            Tap("Hair", 110f);
            Tap("Head", 110f);
            Assert.Equal("HairBraids", Sprite(character, "Hair"));
            Assert.Equal("HeadOval", Sprite(character, "Head"));

            Tap("Hair");
            Vector3 knob = TestGame.Find("BuilderCanvas/BuilderUI/Joystick").transform.position;
            // A plain tap on Hair comes before the joystick use. The knob is pressed, moved 100
            // right and held for 1 s, then released. The hair's local x must end at 0.4, to two
            // decimals.
            TestGame.Run("down " + knob.x + " " + knob.y, "move " + (knob.x + 100) + " " + knob.y, "wait 1", "up " + (knob.x + 100) + " " + knob.y);
            Assert.Equal(0.4f, character.transform.Find("Sprites/Hair").localPosition.x, 2);

            Tap("Name");
            // Upper-case key presses A, N, N, A and Return must leave the character named "anna".
            TestGame.Run("key A", "key N", "key N", "key A", "key Return");
            Assert.Equal("anna", character.name);
        }

        [Fact]
        public void ACharacterIsClonedAndTheCloneDeleted()
        {
            StartBuilderWithACharacter();
            // The Loaded text is captured before cloning. Cloning must change it, and deleting the
            // clone must bring back this exact value.
            string loaded = Text("Loaded");

            Tap("Clone");
            Tap("ClonePanel/CloneConfirm");
            Assert.NotNull(TestGame.Find(NewCharacter + " Clone"));
            // The clone's name, shown in the name field, is the source name with " Clone"
            // appended.
            Assert.Equal("New Female Teenager Clone", TestGame.Find("BuilderCanvas/BuilderUI/Name").GetComponent<InputField>().text);
            Assert.NotEqual(loaded, Text("Loaded"));

            Tap("Delete");
            Tap("DeletePanel/DeleteConfirm");
            Assert.Null(TestGame.Find(NewCharacter + " Clone"));
            Assert.Equal(loaded, Text("Loaded"));
        }

        [Fact]
        public void SavedCharactersAreWrittenAndShowInTheHousesBottomMenu()
        {
            DHGameManager game = TestGame.StartHouse();
            TestGame.Run("tap 1080 660", "wait 2");
            Tap("New");
            Tap("Name");
            TestGame.Run("key Z", "key E", "key D", "key Return");
            FileInfo objects = new FileInfo(Path.Combine(game.SharedFolder, "SharedObjects", HouseScene.GameName + ".objects"));
            // The size of the shared .objects file is read before SaveAll. Refresh is needed
            // afterwards because a FileInfo keeps the Length it read first, so without it the
            // comparison would see the old size.
            long before = objects.Length;
            Tap("SaveAll");
            objects.Refresh();
            Assert.True(objects.Length > before);

            Tap("Exit");
            TestGame.Run("wait 4");
            GameObject zed = Named("zed");
            // Back in the house, the saved character found by the name "zed" must be listed in the
            // bottom menu under TeenagerFemale.
            Assert.True(BottomMenu.Instance.ContainsObject("TeenagerFemale", zed));
        }

        [Fact]
        public void TheEmotionsPanelOpensAndTheCharacterSitsAndStands()
        {
            GameObject character = StartBuilderWithACharacter();

            Tap("Emotions");
            TestGame.Run("wait 1");
            Assert.True(character.transform.Find("Sprites/Emotions/EmotionsUI").gameObject.activeSelf);

            // Sit toggles: the first tap gives the GirlSit body sprite, the second gives
            // GirlStand.
            Tap("Sit");
            Assert.Equal("GirlSit", Sprite(character, "Body"));
            Tap("Sit");
            Assert.Equal("GirlStand", Sprite(character, "Body"));
        }

        // LoadCharacter reads back the mouth set and steps gender and body type from the character's own.
        [Fact]
        public void ACharacterSelectedAgainKeepsItsMouthAndStepsFromItsOwnBodyType()
        {
            GameObject character = StartBuilderWithACharacter();
            Tap("Mouth", 110f);
            Assert.Equal("MouthWide-smile", Sprite(character, "Emotions/Mouth/MouthInterior"));

            // Next and then Previous return to the same character. The mouth chosen by stepping
            // Mouth must survive that reload.
            Tap("Next");
            Tap("Previous");
            Assert.Equal("MouthWide-smile", Sprite(character, "Emotions/Mouth/MouthInterior"));

            Tap("BodyType", 110f);
            // One step of BodyType from this new character's own body type must give ChildSocket.
            Assert.Equal(CharacterBodyType.ChildSocket, character.GetComponent<DHECharacterController>().bodyType);
        }
    }
}
