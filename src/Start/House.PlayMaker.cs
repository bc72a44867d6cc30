// The PlayMaker part of the house, in the museum's right half: a music box whose FSM (kept by a PlayMakerSaver) winds
// it up and plays it on a tap, a display case that a spotlight's FSM watches and that refuses a rock, and a fossil whose
// FSM keeps it out of the case until a tap has brushed it clean. The FSMs are built in code, as the scene's were.
using Dollhouse.Core;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

namespace Dollhouse.Start
{
    public static partial class HouseScene
    {
        /// <summary>
        /// The display case's socket tag and each exhibit's single socket tag.
        /// </summary>
        public const string ExhibitTag = "Museum\\Exhibit";
        /// <summary>
        /// DisplayCaseId and RockId are DHIdentifier IDs that the Ignore options name;
        /// MusicBoxSaverId is the PlayMakerSaver's ID. The fossil gets 0.
        /// </summary>
        public const int DisplayCaseId = 11601, RockId = 11602, MusicBoxSaverId = 1601;

        static partial void AddPlayMaker()
        {
            // The music box goes under the room's own object, not under SaveHierarchy like the
            // rest.
            AddMusicBox(Rooms["Museum"].gameObject);

            // The display case, its exhibits and the spotlight are saved with the room, the FSMs with them.
            GameObject museum = Rooms["Museum"].SaveHierarchy;
            // This Socket takes a tag already made by Tag.
            DHSocket display = Socket(museum, "DisplayCase", Tag(ExhibitTag), 14.6f, 3.3f, 1.2f, 1.2f);
            Dollhouse.Start.Build.Sprite(display.gameObject, "DisplayCase", 120, 120, SpriteLayer.Background);
            display.gameObject.AddComponent<DHIdentifier>().ID = DisplayCaseId;
            // The rock's RockId is the ID that the spotlight's Refuse reads.
            Exhibit(museum, "Rock", 17.2f, RockId);
            DHDraggableObject fossil = Exhibit(museum, "Fossil", 16.2f, 0);

            // The fossil stays out of the display case until a tap has brushed it clean.
            Fsm dust = fossil.gameObject.AddComponent<PlayMakerFSM>().Fsm;
            dust.Name = "FossilFsm";
            // The actions below refer to variables by these same strings, so the names must match.
            dust.Variables.Add(new FsmObject("self") { Value = fossil, ObjectType = typeof(DHDraggableObject) });
            // "asked" starts empty.
            dust.Variables.Add(new FsmObject("asked") { ObjectType = typeof(DHSocket) });
            // Dusty holds the one action; its Ignore option names the display case's ID.
            dust.AddState("Dusty", new DraggableIgnoreSocket { draggable = new FsmObject("self"), socket = new FsmObject("asked"), ignore = Ignore(DisplayCaseId) });
            dust.AddState("Clean");
            // No transition leads out of Clean, so after one tap the fossil stays Clean.
            dust.AddTransition("Dusty", "OnPointerTap", "Clean");

            // The spotlight: the case refuses the rock; what the case receives, the spotlight shines on until it is taken out.
            GameObject light = Dollhouse.Start.Build.Child(museum, "Spotlight", 14.6f, 6f);
            Dollhouse.Start.Build.Sprite(light, "Spotlight", 60, 60, SpriteLayer.Interactive);
            Fsm watch = light.AddComponent<PlayMakerFSM>().Fsm;
            watch.Name = "SpotlightFsm";
            // "case" holds the display socket that Refuse and Listen both use.
            watch.Variables.Add(new FsmObject("case") { Value = display, ObjectType = typeof(DHSocket) });
            watch.Variables.Add(new FsmObject("exhibit") { ObjectType = typeof(DHDraggableObject) });
            watch.Variables.Add(new FsmObject("asked") { ObjectType = typeof(DHDraggableObject) });
            // Both states hold Refuse(RockId), so the rock is refused whether the light is Dark or
            // Lit.
            watch.AddState("Dark", Refuse(RockId), Listen("OnReceivedObject", "Received"));
            // The light follows the exhibit that Listen stored, 1.5 units above it.
            watch.AddState("Lit", Refuse(RockId), Listen("OnRemovedObject", "Removed"), new LockPositionToTarget { target = new FsmObject("exhibit"), offset = new Vector3(0f, 1.5f, 0f) });
            watch.AddTransition("Dark", "Received", "Lit");
            watch.AddTransition("Lit", "Removed", "Dark");
        }

        // The music box: a tap winds it (the wind-up click, the next colour, the dancers swap) and, in its room, it plays
        // its melody with notes and sparks, glowing in its colour; a tap stops it by the melody's ID.
        static void AddMusicBox(GameObject museum)
        {
            GameObject box = Dollhouse.Start.Build.Child(museum, "MusicBox", 12.8f, 2.5f);
            SpriteRenderer body = Dollhouse.Start.Build.Sprite(box, "MusicBox", 100, 100, SpriteLayer.Interactive);
            Dollhouse.Start.Build.Box(box, 1f, 1f, PhysicsLayer.L_INTERACTIVE(), true);
            // A trigger on L_INTERACTIVE with a DHClickableObject is what lets pointer events
            // reach the FSM.
            box.AddComponent<DHClickableObject>();
            // The dancers stand at x −0.25 and +0.25; each Wind swaps their localPositions.
            Transform dancerA = Dollhouse.Start.Build.Sprite(Dollhouse.Start.Build.Child(box, "DancerA", -0.25f, 0.7f), "DancerA", 20, 40, SpriteLayer.Interactive, 1).transform;
            Transform dancerB = Dollhouse.Start.Build.Sprite(Dollhouse.Start.Build.Child(box, "DancerB", 0.25f, 0.7f), "DancerB", 20, 40, SpriteLayer.Interactive, 1).transform;
            GameObject notes = Dollhouse.Start.Build.Child(box, "Notes", 0f, 0.9f);
            notes.AddComponent<ParticleSystem>();
            GameObject sparks = Dollhouse.Start.Build.Child(box, "Sparks", 0f, 0.5f);
            ParticleSystem sparkSystem = sparks.AddComponent<ParticleSystem>();
            // Glitter is a child of Sparks, so the includeChilden flags in Off and Playing reach
            // it too.
            Dollhouse.Start.Build.Child(sparks, "Glitter").AddComponent<ParticleSystem>();
            AudioClip melody = Art.Clip("MusicBoxMelody", 4f), wind = Art.Clip("MusicBoxWind", 0.5f);

            PlayMakerFSM component = box.AddComponent<PlayMakerFSM>();
            Fsm fsm = component.Fsm;
            fsm.Name = "MusicBoxFsm";
            FsmVariables v = fsm.Variables;
            // Three hues a third apart; Wind rotates them among the three variables, and Playing
            // colours with whatever "hue" holds, at saturation 0.6 and value 1 (0.33 gives a pale
            // green).
            v.Add(new FsmFloat("hue")).Value = 0f;
            v.Add(new FsmFloat("hue2")).Value = 0.33f;
            v.Add(new FsmFloat("hue3")).Value = 0.66f;
            // InvertFloatRandomly in Wind may flip this sign.
            v.Add(new FsmFloat("spin")).Value = 1f;
            v.Add(new FsmFloat("distance"));
            v.Add(new FsmFloat("span"));
            // Filled by the melody's resultID in Playing and named again by the stop in Off.
            v.Add(new FsmInt("soundID"));
            // GetExceptions reads these three values and stores its result in "solo".
            v.Add(new FsmInt("tune")).Value = 2;
            v.Add(new FsmInt("tune2")).Value = 1;
            v.Add(new FsmInt("tune3")).Value = 2;
            v.Add(new FsmInt("solo"));
            // Both start true, so BoolPatternCompare against {true, true} matches as built.
            v.Add(new FsmBool("keyTurned")).Value = true;
            v.Add(new FsmBool("lidOpen")).Value = true;
            v.Add(new FsmBool("ready"));
            // Taken when this line runs; "there" is 1.8 right and 3.5 up, so "span" comes to
            // √(1.8² + 3.5²) = √15.49 ≈ 3.94 while neither moves.
            v.Add(new FsmVector2("here")).Value = box.transform.position;
            v.Add(new FsmVector2("there")).Value = (Vector2)box.transform.position + new Vector2(1.8f, 3.5f);
            v.Add(new FsmVector3("spot"));
            // Off glows towards "rest" (white), Playing towards "color".
            v.Add(new FsmColor("color")).Value = Color.white;
            v.Add(new FsmColor("rest")).Value = Color.white;
            // The objects are filled in by actions: "camera" in Wind, "windup" by its allocation,
            // "melody" by the play, and "source" from "melody".
            v.Add(new FsmObject("camera") { ObjectType = typeof(DHCameraManager) });
            v.Add(new FsmObject("windup") { ObjectType = typeof(DHAudioController) });
            v.Add(new FsmObject("melody") { ObjectType = typeof(DHAudioController) });
            v.Add(new FsmObject("source") { ObjectType = typeof(AudioSource) });

            // Off stops the melody by its ID, the wind-up sound, the notes and the sparks, and
            // fades back to white.
            fsm.AddState("Off",
                new StopControllerWithID { audioClip = (FsmObject)melody, resultID = new FsmInt("soundID") },
                new AudioControllerControl { audioController = new FsmObject("windup"), action = AudioControllerControl.AudioControllerAction.Stop },
                new ParticleSystemStop { gameObject = new FsmOwnerDefault(notes) },
                new ParticleSystemDirectControl { particleSystem = (FsmObject)sparkSystem, doPlay = false, includeChilden = true },
                Glow("rest"));
            // Wind's last action tests the camera's room name against "Museum" and sends Wound or
            // NotHere, so the box plays only while that room is current.
            fsm.AddState("Wind",
                new GetDollhouseCameraManager { storeResult = new FsmObject("camera") },
                new AudioControllerAllocation { clip = (FsmObject)wind, is3D = true, controller = new FsmObject("windup") },
                new AudioControllerControl { audioController = new FsmObject("windup"), action = AudioControllerControl.AudioControllerAction.Play },
                new RotateVariables { vars = new[] { Var("hue"), Var("hue2"), Var("hue3") } },
                new InvertFloatRandomly { floatVariable = new FsmFloat("spin") },
                new SwapProperty { propertyOne = Property(dancerA, "localPosition"), propertyTwo = Property(dancerB, "localPosition") },
                new MoveProperty { from = Property(body, "color"), to = Property(dancerA.GetComponent<SpriteRenderer>(), "color") },
                new GetExceptions { intVariables = new[] { new FsmInt("tune"), new FsmInt("tune2"), new FsmInt("tune3") }, searchCount = 1, storedValue = new FsmInt("solo"), searchValue = new FsmInt { UseVariable = true } },
                new BoolPatternCompare { boolSource = new[] { new FsmBool("keyTurned"), new FsmBool("lidOpen") }, boolDestination = new FsmBool[] { true, true }, storeResult = new FsmBool("ready") },
                new TestProperty { property = new FsmProperty { TargetObject = new FsmObject("camera"), PropertyName = "CurrentRoom.RoomName" }, testAgainst = new FsmVar(typeof(string)) { stringValue = "Museum" }, isTrue = new FsmEvent("Wound"), isFalse = new FsmEvent("NotHere") });
            // Playing loops the melody, starts the particles, sets the colour from "hue" and glows
            // to it; the distance to the game camera is refreshed every frame.
            fsm.AddState("Playing",
                new PlaySoundWithSoundManager { clip = (FsmObject)melody, loop = true, is3D = true, controller = new FsmObject("melody"), resultID = new FsmInt("soundID") },
                new GetComponent2 { type = GetComponent2.GetComponentType.Self, targetObject = new FsmObject("melody"), storeComponent = new FsmObject("source") },
                new AudioSourceGetData { audioSource = new FsmObject("source") },
                new ParticleSystemPlay { gameObject = new FsmOwnerDefault(notes) },
                new ParticleSystemPlayAll { gameObject = new FsmOwnerDefault(sparks), includeChilden = true },
                new SetColorHSV { colorVariable = new FsmColor("color"), h = new FsmFloat("hue"), s = 0.6f, v = 1f },
                Glow("color"),
                new GetDistance2d { target = GameCamera.gameObject, storeResult = new FsmFloat("distance"), everyFrame = true },
                new SetVector2ToVector3 { vector2Variable = new FsmVector2("here"), vector3Variable = new FsmVector3("spot"), z = -1f },
                new GetVector2Distance { a = new FsmVector2("here"), b = new FsmVector2("there"), storeResult = new FsmFloat("span") });
            // Pointer-up events run the loop Off → Wind → Playing → Off, and Wind falls back to
            // Off elsewhere.
            fsm.AddTransition("Off", "OnPointerUp", "Wind");
            fsm.AddTransition("Wind", "Wound", "Playing");
            fsm.AddTransition("Wind", "NotHere", "Off");
            fsm.AddTransition("Playing", "OnPointerUp", "Off");

            PlayMakerSaver saver = box.AddComponent<PlayMakerSaver>();
            saver.ID = MusicBoxSaverId;
            // All eight kinds of FSM data, and the state, are saved.
            saver.saveState = saver.saveInt = saver.saveBool = saver.saveFloat = saver.saveString = saver.saveVector2 = saver.saveVector3 = saver.saveColor = true;
        }

        // A draggable exhibit standing on the museum floor, that goes into the display case.
        static DHDraggableObject Exhibit(GameObject museum, string name, float x, int id)
        {
            // This Draggable takes the object, size and name in a different order than
            // HouseItems.Draggable.
            DHDraggableObject exhibit = Draggable(Dollhouse.Start.Build.Child(museum, name, x, 2.3f), 0.6f, 0.6f, name);
            // The ID replaces whatever the helper set.
            exhibit.GetComponent<DHIdentifier>().ID = id;
            // The tag list is replaced by the one ExhibitTag entry.
            exhibit.socketTags = new[] { new DHSocketTag(Tag(ExhibitTag), Vector2.zero) };
            return exhibit;
        }

        static IgnoreOptions Ignore(int id)
        {
            // A single option naming the ID, with an unset tag variable and ignoreAll false.
            return new IgnoreOptions { ignoreOptions = new[] { new IgnoreOptions.IgnoreOption { ID = id, tag = new FsmString { UseVariable = true } } }, ignoreAll = false };
        }

        static SocketIgnoreDraggable Refuse(int id)
        {
            // Reads "case" and "asked" from the spotlight's variables.
            return new SocketIgnoreDraggable { socket = new FsmObject("case"), draggable = new FsmObject("asked"), ignore = Ignore(id) };
        }

        // Sends the FSM an event when the display case raises one of its events; the draggable goes into "exhibit".
        static EventListener Listen(string eventName, string fsmEvent)
        {
            // The first result is left as an unnamed variable; only the second is stored, in
            // "exhibit".
            return new EventListener { targetObject = new FsmObject("case"), eventName = eventName, calledEvent = new FsmEvent(fsmEvent), results = new[] { new FsmVar { useVariable = true }, new FsmVar { useVariable = true, variableName = "exhibit" } } };
        }

        // Fades the owner's sprite towards the colour variable, channel by channel left as they are.
        static LerpSpriteColorRGBA Glow(string color)
        {
            // The channel floats are unnamed variables, and the speed is 3.
            return new LerpSpriteColorRGBA { color = new FsmColor(color), red = new FsmFloat { UseVariable = true }, green = new FsmFloat { UseVariable = true }, blue = new FsmFloat { UseVariable = true }, alpha = new FsmFloat { UseVariable = true }, speed = 3f };
        }

        static FsmVar Var(string name)
        {
            return new FsmVar { useVariable = true, variableName = name };
        }

        static FsmProperty Property(Object target, string name)
        {
            // setProperty is true, so the property is written as well as read.
            return new FsmProperty { TargetObject = (FsmObject)target, PropertyName = name, setProperty = true };
        }
    }
}
