/*
 * Boots the house through TestGame without store data and checks start-up and camera handling. The
 * tests cover the active scene and save files after start, navigator taps and Escape moving
 * between rooms, and the select button opening the bottom menu. They also cover background drags
 * clamped to the room's edge and Escape in the start room ending the run.
 */
using System.IO;
using Dollhouse.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Dollhouse.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheLoadingSceneLoadsTheHouseWhichStartsAndSavesLight()
        {
            DHGameManager game = TestGame.StartHouse();

            // Starting from scene 0 must end in the scene named framework.
            Assert.Equal("framework", SceneManager.GetActiveScene().name);
            Assert.True(game.GameStarted);
            Assert.Equal("LivingRoom", DHCameraManager.Instance.CurrentRoom.RoomName);
            Assert.True(Directory.Exists(Path.Combine(game.SharedFolder, "SharedObjects")));
            Assert.True(File.Exists(Path.Combine(game.SharedFolder, DHSaveManager.FILENAME)));
        }

        [Fact]
        public void ANavigatorTakesTheCameraToTheOtherRoomAndEscapeBringsItBack()
        {
            TestGame.StartHouse();
            Transform camera = DHGameManager.Instance.gameCamera.transform;
            GameObject navigator = TestGame.Find("LivingRoom/NavigatorToKitchen");

            TestGame.Run("tap " + TestGame.At(navigator.transform.position), "wait 0.5");
            Assert.Equal("Kitchen", DHCameraManager.Instance.CurrentRoom.RoomName);
            // The kitchen spans camera x 30 to 54 and the living room 0 to 24.
            Assert.InRange(camera.position.x, 30f, 54f);

            TestGame.Run("key Escape", "wait 0.5");
            Assert.Equal("LivingRoom", DHCameraManager.Instance.CurrentRoom.RoomName);
            Assert.InRange(camera.position.x, 0f, 24f);

            // Escape steps back one room: from the Hotel to the Kitchen
            DHCameraManager.Instance.GoToRoom("Hotel");
            // The first wait lets the camera reach the Hotel before Escape.
            TestGame.Run("wait 0.5", "key Escape", "wait 0.5");
            Assert.Equal("Kitchen", DHCameraManager.Instance.CurrentRoom.RoomName);
        }

        [Fact]
        public void FromTheStartTheSelectButtonOpensTheBottomMenuInTheStartRoom()
        {
            TestGame.StartHouse();

            TestGame.Run("tap 80 660", "wait 1");

            Assert.True(BottomMenu.Instance.IsVisible);
        }

        [Fact]
        public void ADragOnTheBackgroundSlidesTheCameraWithinTheRoom()
        {
            TestGame.StartHouse();
            Transform camera = DHGameManager.Instance.gameCamera.transform;
            float before = camera.position.x;

            // The finger moves left from x 900 to x 100, which slides the camera to the right.
            TestGame.Run("drag 900 500 100 500 1", "wait 0.5");

            Assert.True(camera.position.x > before);
            // The camera's right limit is the room edge at 24 minus half the view width, with 0.01
            // of float tolerance; a view 16 wide caps x at 16.01.
            Assert.True(camera.position.x <= 24f - DHCameraBounds.Instance.Rect.width / 2 + 0.01f);
        }

        [Fact]
        public void EscapeInTheStartRoomSavesAndQuits()
        {
            TestGame.StartHouse();

            TestGame.Run("key Escape");

            // Execute returns false once the game has quit.
            Assert.False(StandIn.Host.Execute("wait 0.1"));
        }
    }
}
