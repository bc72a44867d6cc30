/*
 * Drives the started house with scripted touch commands and checks how draggable things respond:
 * taps versus holds, where released items land, sockets that take characters, hover areas, room
 * navigators and the bottom menu. Each test calls TestGame.StartHouse and then passes command
 * strings ("down", "move", "wait", "up", "tap", "drag", "key") to TestGame.Run, or to
 * TestGame.Output when the "[audio]" lines it returns must be searched. TestGame.At turns a world
 * point into the screen coordinates these commands take, while some commands use literal screen
 * pixels. Results are read back from components, from the PlayMaker FSM's active state and from
 * which transform each object hangs under.
 */
using Dollhouse.Core;
using Dollhouse.Extensions;
using Dollhouse.Start;
using UnityEngine;
using Xunit;

namespace Dollhouse.Tests
{
    public class DragTests
    {
        /// <summary>
        /// Root of the Living Room's saved hierarchy; object paths are appended to it, e.g. Living
        /// + "Floor/Ball".
        /// </summary>
        const string Living = "LivingRoom/SaveHierarchy/";

        /// <summary>
        /// Looks the ball up by its starting path, so it only works while the ball still hangs
        /// under the Living Room floor.
        /// </summary>
        static DHDraggableObject Ball()
        {
            return TestGame.Find(Living + "Floor/Ball").GetComponent<DHDraggableObject>();
        }

        /// <summary>
        /// Name of the active state of the PlayMakerFSM on the same object, compared below with
        /// "Tapped", "Held" and "OverHoverArea".
        /// </summary>
        static string Fsm(Component c)
        {
            return c.GetComponent<PlayMakerFSM>().Fsm.ActiveStateName;
        }

        // Picks the object up at its pivot, holds it at the world point and lets it go there; gives what the
        // speaker said meanwhile.
        static string Move(Component what, Vector3 to, float hold = 0.5f)
        {
            // The press lands 0.1 above the pivot, and the 0.3 s wait turns it into a hold rather
            // than a tap. After the move it stays for `hold` seconds, releases at the target, and
            // waits 1.5 s so the fall and its sound finish inside the returned output.
            return TestGame.Output("down " + TestGame.At(what.transform.position + new Vector3(0f, 0.1f)), "wait 0.3",
                "move " + TestGame.At(to), "wait " + hold, "up " + TestGame.At(to), "wait 1.5");
        }

        [Fact]
        public void AShortTouchTapsTheBallAndALongerOnePicksItUpInsideTheCamera()
        {
            TestGame.StartHouse();
            DHDraggableObject ball = Ball();
            bool tapped = false;
            ball.OnTapped += (sender, position) => tapped = true;

            // A single tap without a wait only taps: OnTapped fires, the FSM goes to "Tapped", and
            // the ball does not start moving.
            TestGame.Run("tap " + TestGame.At(ball.transform.position));
            Assert.True(tapped);
            Assert.Equal("Tapped", Fsm(ball));
            Assert.False(ball.IsMoving);

            // A press held 0.3 s and then moved picks the ball up: it moves, the FSM is "Held",
            // and its y matches the world y of screen point (500, 400) to one decimal.
            TestGame.Run("down " + TestGame.At(ball.transform.position), "wait 0.3", "move 500 400", "wait 0.2");
            Assert.True(ball.IsMoving);
            Assert.Equal("Held", Fsm(ball));
            Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(500, 400)).y, ball.transform.position.y, 1);

            TestGame.Run("move 0 500", "wait 0.2");
            // Pulled to screen x 0, the ball's left side (pivot minus 0.25) must stay at or right
            // of the camera bounds' left edge, with 0.01 slack.
            Assert.True(ball.transform.position.x - 0.25f >= DHCameraBounds.Instance.Rect.Left.x - 0.01f);
        }

        [Fact]
        public void ReleasedInTheAirItFallsOntoTheFloorOrTheShelfAndInFrontOfADraggableUnderIt()
        {
            TestGame.StartHouse();
            DHDraggableObject ball = Ball();
            Transform shelf = TestGame.Find(Living + "Shelf").transform;
            bool placed = false;
            ball.OnGroundDroped += (sender, collision) => placed = true;

            // Released in the air at (5.5, 6), the ball falls to the floor at y 2.25, raises
            // OnGroundDroped and prints the DropPlastic sound.
            string heard = Move(ball, new Vector3(5.5f, 6f), 0.3f);
            Assert.True(placed);
            Assert.Equal("Floor", ball.transform.parent.name);
            Assert.Equal(2.25f, ball.transform.position.y, 1);
            Assert.Contains("[audio] DropPlastic", heard);

            // Released 1 above the shelf, the ball becomes the shelf's child and rests 0.35 above
            // the shelf's pivot.
            Move(ball, shelf.position + new Vector3(0f, 1f));
            Assert.Equal(shelf, ball.transform.parent);
            Assert.Equal(shelf.position.y + 0.35f, ball.transform.position.y, 1);

            DHDraggableObject girl = HouseScene.Character.GetComponent<DHDraggableObject>();
            // Released 1.5 above the girl, the ball joins her parent and gets a higher sorting
            // order, so it draws in front of her.
            Move(ball, girl.transform.position + new Vector3(0f, 1.5f));
            Assert.Equal(girl.transform.parent, ball.transform.parent);
            Assert.True(ball.SortingOrder > girl.SortingOrder);
        }

        [Fact]
        public void TheGirlSitsOnTheSofaSleepsInTheBedLeavesThemAndTheTrashTakesTheBall()
        {
            TestGame.StartHouse();
            DHECharacterController girl = HouseScene.Character.GetComponent<DHECharacterController>();
            DHSocket sofa = TestGame.Find(Living + "Sofa/SitArea").GetComponent<DHSocket>();
            DHSocket bed = TestGame.Find(Living + "Bed/SleepArea").GetComponent<DHSocket>();

            // The drop sound line names the socket's full path. Once seated, the girl is the
            // SitArea's child, her state is Sitting and her physics is kinematic.
            Assert.Contains("[audio] DropHeavy on " + Living + "Sofa/SitArea", Move(girl, sofa.transform.position));
            Assert.Equal(sofa.transform, girl.transform.parent);
            Assert.Equal(CharState.Sitting, girl.charState);
            Assert.True(girl.DraggableObject.Physics.Kinematic);

            // Moving her to the bed clears her from the sofa's DraggablesList. She is laid down by
            // a local z rotation of 270 degrees.
            Move(girl, bed.transform.position);
            Assert.Empty(sofa.DraggablesList);
            Assert.Equal(bed.transform, girl.transform.parent);
            Assert.Equal(CharState.Sleeping, girl.charState);
            Assert.Equal(270f, girl.transform.localEulerAngles.z, 1);

            // the ball takes the sofa; the full sofa refuses the girl, who lands on the floor
            DHDraggableObject ball = Ball();
            Move(ball, sofa.transform.position);
            Assert.Equal(sofa.transform, ball.transform.parent);
            Move(girl, sofa.transform.position + Vector3.right);
            // Taken from the bed, she leaves its list even though the sofa refused her.
            Assert.Empty(bed.DraggablesList);
            Assert.Equal("Floor", girl.transform.parent.name);
            Assert.Equal(CharState.Standing, girl.charState);

            // The trash can plays the Throw sound and puts the ball back at exactly (6.5, 2.25,
            // 0), because Vector3 equality here is exact, not approximate. It also leaves the
            // sofa's list empty.
            Assert.Contains("[audio] Throw", Move(ball, TestGame.Find(Living + "TrashCan").transform.position));
            Assert.Equal(new Vector3(6.5f, 2.25f, 0f), ball.transform.position);
            Assert.Empty(sofa.DraggablesList);
        }

        // Let go by her head with her feet deep in the floor, beside the ball: she stays at that depth (a body let go
        // inside a placement stands in it), and once nothing moves no drop sound comes again.
        [Fact]
        public void LetGoWithHerFeetInTheFloorTheGirlStaysThereAndStillThingsAreQuiet()
        {
            TestGame.StartHouse();
            DHDraggableObject girl = HouseScene.Character.GetComponent<DHDraggableObject>();
            Vector3 to = new Vector3(7.3f, 3.8f);

            // The press is 2.3 above her pivot, so her pivot ends 2.3 below the release point: 3.8
            // - 2.3 = 1.5.
            TestGame.Run("down " + TestGame.At(girl.transform.position + new Vector3(0f, 2.3f)), "wait 0.3", "move " + TestGame.At(to), "wait 0.5", "up " + TestGame.At(to), "wait 1");
            Assert.Equal("Floor", girl.transform.parent.name);
            Assert.Equal(to.y - 2.3f, girl.transform.position.y, 1);
            // One more second with nothing moving must print no Drop line at all.
            Assert.DoesNotContain("[audio] Drop", TestGame.Output("wait 1"));
        }

        [Fact]
        public void DraggingOverTheHoverAreaRaisesItsEnterHoldAndLeaveEvents()
        {
            TestGame.StartHouse();
            DHDraggableObject ball = Ball();
            Vector3 area = TestGame.Find(Living + "HoverArea").transform.position;
            // Records the order of the hover events. The hold handler appends only when the last
            // entry is not already "hold ", so repeated hold calls collapse into one and the
            // expected text is "enter hold leave ".
            string events = "";
            ball.OnOverHoverEnter += (sender, hover) => events += "enter ";
            ball.OnOverHoverHold += (sender, hover) => events += events.EndsWith("hold ") ? "" : "hold ";
            ball.OnOverHoverExit += (sender, hover) => events += "leave ";

            TestGame.Run("down " + TestGame.At(ball.transform.position), "wait 0.3", "move " + TestGame.At(area), "wait 0.3");
            Assert.Equal("OverHoverArea", Fsm(ball));
            // Moving 3 units left of the area leaves it, and the FSM returns from "OverHoverArea"
            // to "Held".
            TestGame.Run("move " + TestGame.At(area + Vector3.left * 3f), "wait 0.2");

            Assert.Equal("enter hold leave ", events);
            Assert.Equal("Held", Fsm(ball));
        }

        [Fact]
        public void HeldOverANavigatorForASecondTheBallGoesWithTheCameraToTheNextRoom()
        {
            TestGame.StartHouse();
            DHDraggableObject ball = Ball();
            string navigator = TestGame.At(TestGame.Find("LivingRoom/NavigatorToKitchen").transform.position);

            TestGame.Run("down " + TestGame.At(ball.transform.position), "wait 0.3", "move " + navigator, "wait 0.5");
            // After 0.5 s over the navigator the room has not changed yet. The extra 0.7 s (1.2 s
            // in all) and the release bring the camera to the Kitchen, with the ball carried along
            // into x 30 to 54.
            Assert.Equal("LivingRoom", DHCameraManager.Instance.CurrentRoom.RoomName);
            TestGame.Run("wait 0.7", "up " + navigator, "wait 1");

            Assert.Equal("Kitchen", DHCameraManager.Instance.CurrentRoom.RoomName);
            Assert.InRange(ball.transform.position.x, 30f, 54f);
        }

        [Fact]
        public void ANavigatorThatIgnoresDraggablesKeepsTheRoom()
        {
            TestGame.StartHouse();
            DHDraggableObject ball = Ball();
            GameObject navigator = TestGame.Find("LivingRoom/NavigatorToKitchen");
            // With ignoreRoomChangeByDraggable set, a hold of 1.5 s over the navigator (longer
            // than the 1.2 s that switched rooms above) leaves the Living Room in place.
            navigator.GetComponent<DHRoomNavigator>().ignoreRoomChangeByDraggable = true;

            TestGame.Run("down " + TestGame.At(ball.transform.position), "wait 0.3", "move " + TestGame.At(navigator.transform.position), "wait 1.5");

            Assert.Equal("LivingRoom", DHCameraManager.Instance.CurrentRoom.RoomName);
        }

        [Fact]
        public void TheBottomMenuParksTheGirlGivesHerBackSlidesHidesAndDeletes()
        {
            TestGame.StartHouse();
            BottomMenu menu = BottomMenu.Instance;
            Transform camera = Camera.main.transform;
            GameObject girl = HouseScene.Character;
            Transform objects = menu.transform.Find("objects");

            // off screen long enough, she is parked in her group; back in view she is back in place
            TestGame.Run("tap 1216 576", "wait 2");
            Assert.True(girl.GetComponent<DHECharacterController>().IsInMenu());
            // Escape and 1.5 s bring her back under the Living Room floor.
            TestGame.Run("key Escape", "wait 1.5");
            Assert.Equal("Floor", girl.transform.parent.name);

            // the select button opens her group; dropped below the floor she is parked in it
            TestGame.Run("tap 80 660", "wait 1");
            Assert.True(menu.IsVisible);
            // With the menu open the camera sits at y 3.5; once the menu is hidden it is back at
            // 5.
            Assert.Equal(3.5f, camera.position.y, 1);
            // Released one unit left of the camera centre at y -1, below the floor, she is
            // parented to the menu's "objects" transform.
            Move(girl.transform, new Vector3(camera.position.x - 1f, -1f));
            Assert.Equal(objects, girl.transform.parent);

            float x = menu.transform.position.x;
            // A 400-pixel horizontal drag over 0.5 s along the menu row only has to change the
            // menu's x.
            TestGame.Run("drag 900 60 500 60 0.5");
            Assert.NotEqual(x, menu.transform.position.x);

            // a tap on her takes her out; a tap above the menu hides it
            TestGame.Run("tap " + TestGame.At(girl.transform.position + new Vector3(0f, 1.5f)), "wait 0.5");
            Assert.NotEqual(objects, girl.transform.parent);
            Assert.False(girl.GetComponent<DHECharacterController>().IsInMenu());
            // A tap at screen (640, 500), above the menu, hides it.
            TestGame.Run("tap 640 500", "wait 1");
            Assert.False(menu.IsVisible);
            Assert.Equal(5f, camera.position.y, 1);

            // the delete button's group deletes her
            TestGame.Run("tap 200 660", "wait 1");
            // With the delete group open, she is dropped below the floor at the camera's x.
            Move(girl.transform, new Vector3(camera.position.x, -1f));
            // Uses UnityEngine.Object's overloaded ==, which reports a destroyed object as null; a
            // plain reference check would still see the C# object.
            Assert.True(girl == null);
        }
    }
}
