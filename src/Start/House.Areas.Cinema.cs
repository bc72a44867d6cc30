// The cinema: the projector with its film case and speed lever, the ticket machine, the light switch, the microphone.
using System.Collections.Generic;
using Dollhouse.Core;
using Dollhouse.Custom.Cinema;
using Dollhouse.Extensions;
using UnityEngine;

namespace Dollhouse.Start
{
    static partial class HouseAreas
    {
        /// <summary>
        /// Socket tags for this room. Film pairs the case container with the film dragged into it,
        /// and Ticket is given to each printed ticket.
        /// </summary>
        const string FilmTag = "Cinema\\Film", TicketTag = "Cinema\\Ticket";

        /// <summary>
        /// Builds the cinema's objects as children of the given room, at positions local to it, and
        /// wires each behaviour to the parts its fields name.
        /// </summary>
        public static void AddCinema(GameObject room)
        {
            // The projector runs once the film case is closed on a film.
            GameObject set = Dollhouse.Start.Build.Child(room, "Projection", 4f, 3f);
            // Tappable gives the projector its own sprite, a trigger box on the interactive layer
            // and a clickable, then adds the projector component.
            DHCCinemaProjector projector = Tappable<DHCCinemaProjector>(set, "Projector", 0f, 0f);
            projector.offSprite = Art.Sprite("Projector");
            projector.onSprite = Art.Sprite("ProjectorOn");
            // The beam is a 300 x 100 sprite offset (3, 1) from the projection set, not from the
            // projector, and starts hidden.
            projector.projectorLight = Dollhouse.Start.Build.Sprite(Dollhouse.Start.Build.Child(set, "Light", 3f, 1f), "ProjectorLight", 300, 100);
            projector.projectorLight.enabled = false;
            projector.blueParticleInst = Dollhouse.Start.Build.Child(projector.gameObject, "BlueSparks").AddComponent<DHEInstantiateParticleSystem>();
            projector.blueParticleInst.particlePrefab = ParticlePrefab("BlueSparks");

            // The chained assignment makes the case both this local and the projector's
            // rightFilmCase; it sits 1.5 to the projector's right, 0.8 square.
            DHCCinemaRightFilmCase filmCase = projector.rightFilmCase = Tappable<DHCCinemaRightFilmCase>(set, "FilmCase", 1.5f, 0f, 0.8f, 0.8f);
            // Part returns renderers already switched: the open state and lever start shown, and
            // all four film caps start hidden.
            filmCase.openState = Part(filmCase.gameObject, "CaseOpen", true);
            filmCase.filmCaseLever = Part(filmCase.gameObject, "CaseLever", true);
            filmCase.emptyFilmCap = Part(filmCase.gameObject, "EmptyFilm", false);
            filmCase.fullFilmCap = Part(filmCase.gameObject, "FullFilm", false);
            // The left caps hang under the projector rather than the case, so they show on the
            // other side of the machine.
            filmCase.emptyLeftFilmCap = Part(projector.gameObject, "EmptyLeftFilm", false);
            filmCase.fullLeftFilmCap = Part(projector.gameObject, "FullLeftFilm", false);
            // The container sits 0.9 above the case and takes only items tagged FilmTag.
            filmCase.caseContainer = Socket(set, "CaseContainer", 1.5f, 0.9f, 0.8f, 0.6f, FilmTag);
            // The film starts inside the container, at its origin, with ID 0.
            Draggable(filmCase.caseContainer.gameObject, "Film", 0f, 0f, FilmTag, 0, 0.5f, 0.5f);

            // The lever stands 1.5 left of the projector. Animated makes Right its default state,
            // being listed first.
            DHCCinemaSetSpeed speed = projector.setSpeed = Tappable<DHCCinemaSetSpeed>(set, "SpeedLever", -1.5f, 0f, 0.5f, 1f);
            Animated(speed.gameObject, "Right", "Left", "Middle");
            speed.tp = projector;
            // An empty array, so the lever is given no smoke.
            speed.smokes = new ParticleSystem[0];
            speed.fire = HouseItems.Fire(set, 0f, 0.8f);

            // The ticket machine: the arrows change the film shown, a tap on the machine prints a ticket.
            DHCCinemaTicketMachine machine = Tappable<DHCCinemaTicketMachine>(room, "TicketMachine", 9f, 3f, 1.2f, 1.5f);
            // The screen sprite starts on Film1, the same art as screens[0].
            machine.screen = Dollhouse.Start.Build.Sprite(Dollhouse.Start.Build.Child(machine.gameObject, "Screen", 0f, 0.4f), "Film1", 80, 40);
            machine.screens = new[] { Art.Sprite("Film1"), Art.Sprite("Film2") };
            // Two blank 4 x 4 textures, one per film. Index 0 is also handed to the video player
            // below, so both hold the same texture object.
            machine.thumbnails = new[] { new Texture2D(4, 4), new Texture2D(4, 4) };
            machine.leftButton = Tappable<DHClickableObject>(machine.gameObject, "Left", -0.9f, -0.3f, 0.4f, 0.4f);
            machine.rightButton = Tappable<DHClickableObject>(machine.gameObject, "Right", 0.9f, -0.3f, 0.4f, 0.4f);
            // The ticket place and the spawn place are one transform, 1 below the machine.
            machine.ticketPlace = machine.spawnPlace = Dollhouse.Start.Build.Child(machine.gameObject, "TicketSlot", 0f, -1f).transform;
            machine.spawnTicket = Dollhouse.Start.Build.Child(machine.gameObject, "Printer").AddComponent<DHClickableObject>();
            // The spawner sits on the same object as the machine's spawnTicket clickable and drops
            // tickets at the slot.
            DHClickSpawner printer = machine.spawnTicket.gameObject.AddComponent<DHClickSpawner>();
            printer.spawnTarget = machine.ticketPlace;
            // The printed ticket waits in the printer's Pool child with ID 11101.
            Draggable(Dollhouse.Start.Build.Child(printer.gameObject, "Pool"), "Ticket", 0f, 0f, TicketTag, 11101, 0.4f, 0.2f);
            machine.spawnSound = Art.Clip("TicketPrint", 1f);

            // The film shown is the cinema screen's thumbnail: a video player on a mesh, with the video service.
            GameObject screen = Dollhouse.Start.Build.Child(room, "VideoScreen", 9f, 7f);
            // 4 by 2.25 is a 16:9 ratio (4 / 2.25 ≈ 1.78).
            screen.transform.localScale = new Vector3(4f, 2.25f, 1f);
            screen.AddComponent<MeshFilter>();
            screen.AddComponent<MeshRenderer>();
            screen.AddComponent<MediaPlayerCtrl>();
            DHEVideoPlayer video = Identified(screen.AddComponent<DHEVideoPlayer>(), 11100);
            // Two entries, matching the two screens and two thumbnails of the machine.
            video.videos = new List<DHEVideoPlayer.VideoPlayerVideo> { new DHEVideoPlayer.VideoPlayerVideo(), new DHEVideoPlayer.VideoPlayerVideo() };
            video.screens = new List<GameObject>();
            video.thumbnail = machine.thumbnails[0];
            machine.videoPlayer = video;
            Dollhouse.Start.Build.Root("YoutubeStreamManager").AddComponent<YoutubeVideo>();

            // The light switch: a tap switches the cinema's lights, the first sprite under it (before its plate).
            GameObject lightSwitch = Dollhouse.Start.Build.Child(room, "LightSwitch", 14f, 4f);
            Dollhouse.Start.Build.Box(lightSwitch, 0.4f, 0.6f, PhysicsLayer.L_INTERACTIVE(), true);
            lightSwitch.AddComponent<DHClickableObject>();
            lightSwitch.AddComponent<DHCCinemaLightSwitch>();
            // Offset (-2, 5.5) from the switch and 1600 wide, this sprite starts hidden.
            Dollhouse.Start.Build.Sprite(Dollhouse.Start.Build.Child(lightSwitch, "Lights", -2f, 5.5f), "CinemaLights", 1600, 100).enabled = false;
            // The 40 x 60 plate matches the 0.4 x 0.6 box, at 100 pixels per unit of size, as
            // Tappable sizes its sprites.
            Dollhouse.Start.Build.Sprite(Dollhouse.Start.Build.Child(lightSwitch, "Plate"), "LightSwitch", 40, 60, SpriteLayer.Interactive);

            // The microphone: in a character's hand it sings with her voice.
            DHDraggableObject microphone = Draggable(room, "Microphone", 12f, 2.3f, "Default\\CharRightHand", 0, 0.3f, 0.6f);
            // The microphone fits the "Default\CharRightHand" socket tag, and its ID is 0.
            DHEVoiceAmp amp = microphone.gameObject.AddComponent<DHEVoiceAmp>();
            amp.maleVoices = new List<AudioClip> { Art.Clip("VoiceMale", 2f) };
            amp.femaleVoices = new List<AudioClip> { Art.Clip("VoiceFemale", 2f) };
            amp.instPart = Dollhouse.Start.Build.Child(microphone.gameObject, "Notes").AddComponent<DHEInstantiateParticleSystem>();
            amp.instPart.particlePrefab = ParticlePrefab("Notes");
        }

        /// <summary>
        /// Makes a child and a sprite of the same name, 50 x 50 on the Interactive layer, and
        /// returns the renderer so callers can toggle it.
        /// </summary>
        static SpriteRenderer Part(GameObject parent, string name, bool on)
        {
            SpriteRenderer renderer = Dollhouse.Start.Build.Sprite(Dollhouse.Start.Build.Child(parent, name), name, 50, 50, SpriteLayer.Interactive, 1);
            renderer.enabled = on;
            return renderer;
        }
    }
}
