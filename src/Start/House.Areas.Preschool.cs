// The preschool's right half: its clock, and the home behaviours: a night lamp, a toy basket, a fruit bowl that
// refills, a wardrobe whose inner door closes with the outer one, and a swing.
using Dollhouse.Core;
using Dollhouse.Custom;
using Dollhouse.Custom.Preschool;
using Dollhouse.Extensions;
using UnityEngine;

namespace Dollhouse.Start
{
    static partial class HouseAreas
    {
        const string ToyTag = "Home\\Toy", BowlTag = "Home\\Bowl";

        public static void AddPreschool(GameObject room)
        {
            // The clock starts and stops its hands when tapped.
            DHCPreschoolClocks clock = Tappable<DHCPreschoolClocks>(room, "WallClock", 13f, 6f, 0.8f, 0.8f);
            Animated(clock.gameObject, "Default", "Tick");
            clock.animationName = "Tick";

            // On click: the night lamp steps through its sprites.
            DHCHomeOnClickSprite lamp = Tappable<DHCHomeOnClickSprite>(room, "NightLamp", 13f, 3f, 0.6f, 0.8f);
            lamp.sprites = new System.Collections.Generic.List<Sprite> { Art.Sprite("NightLamp"), Art.Sprite("NightLampOn") };
            lamp.spriteRenderer = lamp.GetComponent<SpriteRenderer>();

            // On receive: a toy put in the basket shrinks to fit.
            Socket(room, "Basket", 14.5f, 2.5f, 1f, 1f, ToyTag).gameObject.AddComponent<DHCHomeOnReceiveScale>();
            Draggable(room, "Teddy", 16f, 2.3f, ToyTag);

            // On spawn: the fruit bowl is refilled with an apple sorted on the floor layer.
            GameObject spawner = Dollhouse.Start.Build.Child(room, "FruitSpawner", 17.5f, 3.5f);
            DHConstantSpawner fruit = spawner.AddComponent<DHConstantSpawner>();
            Draggable(Dollhouse.Start.Build.Child(spawner, "Pool"), "Apple", 0f, 0f, BowlTag, 11301, 0.4f, 0.4f);
            fruit.spawnTargets = new[] { Socket(room, "Bowl", 17.5f, 2.5f, 1f, 0.6f, BowlTag).transform };
            fruit.TimeBetweenSpawnsStart = fruit.TimeBetweenSpawnsEnd = 1f;
            spawner.AddComponent<DHCHomeOnSpawnSorting>();

            // The wardrobe: its inside (its collider) opens with the outer door, and closing that door closes the inner one.
            GameObject wardrobe = Dollhouse.Start.Build.Child(room, "Wardrobe", 22f, 4f);
            Dollhouse.Start.Build.Box(wardrobe, 2f, 2f, 0, true).enabled = false;
            DHCCloseDoors closer = wardrobe.AddComponent<DHCCloseDoors>();
            closer.door = Door(wardrobe, "OuterDoor", -0.5f, 11302);
            closer.doors = new RComponent[] { Door(wardrobe, "InnerDoor", 0.7f, 11303) };

            // The swing rocks whoever sits on it.
            GameObject swing = Dollhouse.Start.Build.Child(room, "Swing", 19.5f, 8f);
            DHCHomeSwingSeat seat = swing.AddComponent<DHCHomeSwingSeat>();
            seat.myObject = Dollhouse.Start.Build.Child(swing, "Ropes").transform;
            seat.mySocket = Socket(seat.myObject.gameObject, "Seat", 0f, -3.5f, 1.5f, 1f, "Default\\CharSitArea");
            seat.sound = Art.Clip("SwingCreak", 2f);
        }

        static DHEDoor Door(GameObject parent, string name, float x, int id)
        {
            DHEDoor door = Identified(Tappable<DHEDoor>(parent, name, x, 0f, 0.8f, 1.8f), id);
            Animated(door.gameObject, "close1", "open1");
            door.openSound = Art.Clip("DoorOpen", 0.5f);
            door.closeSound = Art.Clip("DoorClose", 0.5f);
            return door;
        }
    }
}
