// The grandparents' house: the TV that searches its channels, the alarm clock and the lamp.
using Dollhouse.Core;
using Dollhouse.Custom;
using Dollhouse.Custom.Grandparents;
using UnityEngine;

namespace Dollhouse.Start
{
    static partial class HouseAreas
    {
        public static void AddGrandparents(GameObject room)
        {
            // Each tap on the TV goes to its next channel (its children), after a while of static; past the last it goes off.
            DHCGrandparentsTVChannel tv = Tappable<DHCGrandparentsTVChannel>(room, "TV", 5f, 4f, 1.5f, 1f);
            for (int i = 1; i <= 2; i++)
                Animated(Dollhouse.Start.Build.Child(tv.gameObject, "Channel" + i), "Idle", "Play").gameObject.SetActive(false);
            tv.rotateThisAntena = Dollhouse.Start.Build.Child(room, "Antenna", 5f, 4.8f).transform;
            tv.maximumAngle = 90f;
            tv.buzz = Dollhouse.Start.Build.Child(room, "Static", 5f, 4f).AddComponent<DHCGrandparentsBuzzingEffect>();
            tv.buzz.stage1 = Art.Sprite("Static1");
            tv.buzz.stage2 = Art.Sprite("Static2");
            Dollhouse.Start.Build.Sprite(Dollhouse.Start.Build.Child(tv.buzz.gameObject, "Noise"), "Static1", 150, 100, SpriteLayer.Interactive, 1).color = Color.clear;
            tv.tvOn = Art.Clip("TvOn", 0.5f);
            tv.tvOff = Art.Clip("TvOff", 0.5f);
            tv.buzzingSound = Art.Clip("TvBuzz", 2f);
            tv.sounds = new[] { Art.Clip("Channel1", 5f), Art.Clip("Channel2", 5f) };

            // The alarm clock rings until tapped again.
            DHCGrandparentsClock clock = Tappable<DHCGrandparentsClock>(room, "Clock", 9f, 4f, 0.8f, 0.8f);
            Animated(clock.gameObject, "Idle", "Ring");
            clock.animationOn = "Ring";
            clock.animationOff = "Idle";
            clock.ring = Art.Clip("ClockRing", 2f);

            // The lamp switches its light (its sprite) on and off.
            DHCGrandparentsLampSwitch lamp = Tappable<DHCGrandparentsLampSwitch>(room, "Lamp", 12f, 3f, 0.6f, 1.2f);
            Animated(lamp.gameObject, "Off", "On");
            lamp.GetComponent<SpriteRenderer>().enabled = false;
        }
    }
}
