// The museum: the ticket machine and the volcano.
using Dollhouse.Core;
using Dollhouse.Custom;
using UnityEngine;

namespace Dollhouse.Start
{
    static partial class HouseAreas
    {
        /// <summary>
        /// Builds the museum's machines under the given room.
        /// </summary>
        public static void AddMuseum(GameObject room)
        {
            // Every third tap on the ticket machine prints a ticket.
            DHCMuseumTicketMachine machine = Tappable<DHCMuseumTicketMachine>(room, "TicketMachine", 5f, 3f, 1.2f, 1.5f);
            // The printer child holds the spawner.
            machine.spawner = Dollhouse.Start.Build.Child(machine.gameObject, "Printer").AddComponent<DHClickSpawner>();
            // The spawner drops tickets at a slot 1 below the machine.
            machine.spawner.spawnTarget = Dollhouse.Start.Build.Child(machine.gameObject, "TicketSlot", 0f, -1f).transform;
            // The ticket waits in the printer's Pool, with ID 11201.
            Draggable(Dollhouse.Start.Build.Child(machine.spawner.gameObject, "Pool"), "Ticket", 0f, 0f, "Museum\\Ticket", 11201, 0.4f, 0.2f);
            machine.ticket = Art.Clip("MuseumTicket", 0.5f);

            // The volcano erupts when tapped, then rests for a while.
            DHCMuseumVolcano volcano = Tappable<DHCMuseumVolcano>(room, "Volcano", 10f, 3f, 2f, 1.5f);
            // The eruption point is 1 above the volcano.
            volcano.volcanoExplosion = Dollhouse.Start.Build.Child(volcano.gameObject, "Explosion", 0f, 1f).transform;
            // Particles adds lava that does not play on awake. The volcano gets no field for it,
            // only for its parent.
            Particles(Dollhouse.Start.Build.Child(volcano.volcanoExplosion.gameObject, "Lava"));
            volcano.volcanoBgSound = Art.Clip("VolcanoRumble", 3f);
            volcano.volcanoExplosionSound = Art.Clip("VolcanoExplosion", 1f);
            // A cooldown of 3 between eruptions.
            volcano.cooldownTime = 3f;
            // The rumble loop plays at half the volume of the explosion.
            volcano.loopVolume = 0.5f;
            volcano.explosionVolume = 1f;
        }
    }
}
