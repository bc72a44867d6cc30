// The hotel: the elevator between its two floors, the alarm clock, the cannon game, a pot with its lid, the
// plate stack and the jump deck.
using Dollhouse.Core;
using Dollhouse.Custom.Hotel;
using Dollhouse.Extensions;
using StandIn;
using UnityEngine;

namespace Dollhouse.Start
{
    static partial class HouseAreas
    {
        const string PotTag = "Hotel\\Pot", PlatesTag = "Hotel\\Plates", FoodTag = "Hotel\\Food", DeckTag = "Hotel\\Deck";

        public static void AddHotel(GameObject room)
        {
            // The elevator: a cabin floor that goes to the floor whose call button or floor button is tapped.
            EdgeCollider2D cabin = null;
            DHCHotelElevator[] elevators = new DHCHotelElevator[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject go = Dollhouse.Start.Build.Child(room, "Elevator" + (i + 1), 12f, 2f + 4f * i);
                DHCHotelElevator elevator = elevators[i] = Identified(go.AddComponent<DHCHotelElevator>(), 11001 + i);
                elevator.location = Dollhouse.Start.Build.Child(go, "Location");
                if (i == 0)
                    cabin = Identified(Dollhouse.Start.Build.Child(elevator.location, "Cabin").AddComponent<EdgeCollider2D>(), 11000);
                elevator.ElevatorDoor = Dollhouse.Start.Build.Child(go, "Door", 0f, 1.5f);
                elevator.ElevatorDoor.AddComponent<DHClickableObject>();
                Animated(elevator.ElevatorDoor, "close1", "open1");
                elevator.ElevatorDoor.AddComponent<DHEDoor>().isControlled = true;
                GameObject buttons = Dollhouse.Start.Build.Child(go, "Buttons", 1.5f, 1.5f);
                elevator.button = Tappable<DHClickableObject>(buttons, "Call", 0f, 0f, 0.5f, 0.5f);
                elevator.button1 = FloorButton(buttons, "ToFloor1");
                elevator.button2 = FloorButton(buttons, "ToFloor2");
                elevator.colliders = new Collider2D[0];
                elevator.openSound = Art.Clip("ElevatorOpen", 0.5f);
                elevator.closeSound = Art.Clip("ElevatorClose", 0.5f);
            }
            foreach (DHCHotelElevator elevator in elevators)
            {
                elevator.rCollider = cabin;
                elevator.relevator1 = elevators[0];
                elevator.relevator2 = elevators[1];
            }

            // The alarm clock rings when tapped.
            Animated(Tappable<DHCAlarm>(room, "AlarmClock", 8.5f, 3f).gameObject, "idle", "ring");

            // The cannon: hold the handle to aim (its sound runs), tap the fuse to fire balls at the target.
            GameObject gun = Dollhouse.Start.Build.Child(room, "Cannon", 3f, 5f);
            DHCCannon cannon = gun.AddComponent<DHCCannon>();
            GameObject barrel = Dollhouse.Start.Build.Child(gun, "Barrel");
            barrel.AddComponent<DHSprites>();
            Dollhouse.Start.Build.Sprite(barrel, "CannonBarrel", 150, 50, SpriteLayer.Interactive);
            cannon.point = Dollhouse.Start.Build.Child(barrel, "Muzzle", 0.8f, 0f).transform;
            cannon.dragPoint = Tappable<DHClickableObject>(gun, "Handle", -0.9f, 0f, 0.5f, 0.5f);
            cannon.clickPoint = Tappable<DHClickableObject>(gun, "Fuse", 0f, -0.6f, 0.4f, 0.4f);
            cannon.ball = Host.Prefab("CannonBall", go =>
            {
                Dollhouse.Start.Build.Sprite(go, "CannonBall", 20, 20, SpriteLayer.Interactive);
                go.AddComponent<Rigidbody2D>().isKinematic = true;
                go.AddComponent<CircleCollider2D>().radius = 0.1f;
                DHCCannonBall ball = go.AddComponent<DHCCannonBall>();
                ball.ps = ParticlePrefab("Explosion").GetComponent<ParticleSystem>();
                ball.explosionSound = Art.Clip("Explosion", 1f);
            });
            cannon.colors = new[] { Color.red, Color.yellow };
            cannon.moveSound = Art.Clip("CannonMove", 1f);
            cannon.fireSound = Art.Clip("CannonFire", 0.5f);
            cannon.targets = Dollhouse.Start.Build.Child(room, "Targets", 8f, 6.5f);
            Dollhouse.Start.Build.Box(Dollhouse.Start.Build.Child(cannon.targets, "target"), 0.6f, 0.6f, 0, true);

            // A pot of soup and its lid, which covers the soup when put on the pot.
            DHSocket pot = Socket(room, "Pot", 3.5f, 2.5f, 1f, 1f, PotTag);
            pot.maxAcceptedItems = -1;
            Draggable(pot.gameObject, "Soup", 0f, 0f, PotTag);
            DHDraggableObject lid = Draggable(room, "Lid", 1.5f, 2.3f, PotTag);
            lid.gameObject.AddComponent<DHCCapac>().socketTag = Tag(PotTag);
            lid.gameObject.AddComponent<CustomScript>();

            // The plate stack takes plates only, and clears what is left on a plate put on it.
            DHSocket plates = Socket(room, "Plates", 5.5f, 2.5f, 1f, 1f, PlatesTag);
            plates.maxAcceptedItems = -1;
            plates.gameObject.AddComponent<DHCPlateSocket>();
            DHDraggableObject plate = Draggable(room, "Plate", 7f, 2.2f, PlatesTag, 0, 0.8f, 0.4f);
            DHSocket food = Socket(plate.transform.Find("Sprites").gameObject, "Food", 0f, 0.2f, 0.6f, 0.3f, FoodTag);
            food.gameObject.AddComponent<DHEPlate>();
            Draggable(food.gameObject, "Cake", 0f, 0f, FoodTag, 0, 0.3f, 0.3f);

            // The jump deck throws what lands on it.
            GameObject deck = Dollhouse.Start.Build.Child(room, "JumpDeck", 16.5f, 2.3f);
            deck.AddComponent<DHCJumpdeck>().jumpSound = Art.Clip("Jump", 0.5f);
            Socket(deck, "Deck", 0f, 0f, 1.2f, 0.6f, DeckTag);
            Draggable(room, "Towel", 10f, 2.3f, DeckTag);
        }

        // A floor button: a navigator that keeps the camera in the hotel.
        static DHRoomNavigator FloorButton(GameObject parent, string name)
        {
            DHRoomNavigator button = Tappable<DHRoomNavigator>(parent, name, 0f, 0f, 0.5f, 0.5f);
            button.goToRoom = new DHGeneralGameManager.RoomInformations { RoomName = "Hotel" };
            button.startLocation = -0.1f;
            button.arrowSprites = new System.Collections.Generic.List<Sprite> { Art.Sprite(name), Art.Sprite(name) };
            return button;
        }
    }
}
