// The household items (Dollhouse/Extensions): one object of each kind, wired as their code reads them. They stand
// in the Kitchen (local x 11..23): loose items on its floor and on three shelves at the left, the fixed ones (stove,
// cassette player, fireplace, pot, pet bed...) at the right; the character gets her emotions here.
using Dollhouse.Core;
using UnityEngine;
using UnityEngine.Rendering;

namespace Dollhouse.Start
{
    public static partial class HouseScene
    {
        static partial void AddHouseholdItems()
        {
            HouseItems.Add();
        }
    }

    // The builders of the items (a class of their own, so that their helpers meet no other part's names).
    static partial class HouseItems
    {
        public const string Mouth = "DefaultHover\\CharMouth";
        static int nextId;

        public static void Add()
        {
            nextId = 91100;
            GameObject kitchen = HouseScene.Rooms["Kitchen"].SaveHierarchy;
            Shelf(kitchen, "ShelfLow", 15.6f, 4f, 4.4f);
            Shelf(kitchen, "ShelfMiddle", 15.6f, 5.6f, 4.4f);
            Shelf(kitchen, "ShelfHigh", 15.6f, 7.2f, 4.4f);
            if (HouseScene.Character != null)
                AddCharacterParts(HouseScene.Character);
            AddClothes(kitchen);
            AddFood(kitchen);
            AddLiquids(kitchen);
            AddCleaning(kitchen);
            AddMedia(kitchen);
            AddToyCar(kitchen);
            AddFireAndPlants(kitchen);
            AddGeneric(kitchen);
            AddPet(kitchen);
        }

        // ---- helpers ----

        // A shelf to put things on: a thin solid DHPlacementCollider on L_SHELF.
        static void Shelf(GameObject room, string name, float x, float y, float width)
        {
            GameObject go = Build.Child(room, name, x, y);
            Build.Sprite(go, name, (int)(width * 100), 20, SpriteLayer.Background, 1);
            Build.Box(go, width, 0.2f, PhysicsLayer.L_SHELF(), false);
            go.AddComponent<SortingGroup>();
            go.AddComponent<DHPlacementCollider>();
        }

        // A tappable object: a trigger on L_INTERACTIVE with a DHClickableObject.
        static DHClickableObject Clickable(GameObject parent, string name, float x, float y, float w, float h)
        {
            GameObject go = Build.Child(parent, name, x, y);
            Build.Sprite(go, name, (int)(w * 100), (int)(h * 100), SpriteLayer.Interactive);
            Build.Box(go, w, h, PhysicsLayer.L_INTERACTIVE(), true);
            go.AddComponent<SortingGroup>();
            return go.AddComponent<DHClickableObject>();
        }

        // An animator whose states are clips of half a second; the first is the default state.
        static Animator Animate(GameObject go, params string[] states)
        {
            AnimationClip[] clips = new AnimationClip[states.Length];
            for (int i = 0; i < states.Length; i++)
                clips[i] = StandIn.MediaAssets.Clip(states[i], 0.5f);
            Animator animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = StandIn.MediaAssets.Controller(go.name, clips);
            return animator;
        }

        // A socket: a trigger on L_INTERACTIVE that takes what carries its tag. One under a draggable gets a body
        // of its own, or the casts that find sockets would meet the draggable's body instead.
        static DHSocket Socket(GameObject parent, string name, string tag, float x, float y, float w, float h, bool body = false)
        {
            GameObject go = Build.Child(parent, name, x, y);
            Build.Box(go, w, h, PhysicsLayer.L_INTERACTIVE(), true);
            if (body)
                go.AddComponent<Rigidbody2D>().isKinematic = true;
            DHSocket socket = go.AddComponent<DHSocket>();
            socket.socketTag = Tag(tag);
            return socket;
        }

        // A draggable: an identifier, trigger (drag) and solid (support) boxes on L_INTERACTIVE, a body, DHPhysics
        // that lands on floors and shelves, and a DHSprites child (its first) with the sprite; the tags name the
        // sockets and hovers it goes into.
        static DHDraggableObject Draggable(GameObject parent, string name, float x, float y, float w, float h, string[] sockets = null, string[] hovers = null)
        {
            GameObject go = Build.Child(parent, name, x, y);
            go.AddComponent<DHIdentifier>().ID = nextId++;
            Build.Box(go, w, h, PhysicsLayer.L_INTERACTIVE(), true);
            BoxCollider2D support = go.AddComponent<BoxCollider2D>();
            support.size = new Vector2(w * 0.8f, 0.1f);
            support.offset = new Vector2(0, 0.05f - h / 2);
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<SortingGroup>();
            DHPhysics physics = go.AddComponent<DHPhysics>();
            physics.placementLayers = (1 << PhysicsLayer.L_FLOOR()) | (1 << PhysicsLayer.L_SHELF());
            GameObject sprites = Build.Child(go, "Sprites");
            sprites.AddComponent<DHSprites>();
            Build.Sprite(Build.Child(sprites, "Sprite"), name, (int)(w * 100), (int)(h * 100), SpriteLayer.S_INTERACTIVE);
            DHDraggableObject draggable = go.AddComponent<DHDraggableObject>();
            draggable.socketTags = new DHSocketTag[sockets == null ? 0 : sockets.Length];
            for (int i = 0; i < draggable.socketTags.Length; i++)
                draggable.socketTags[i] = new DHSocketTag(Tag(sockets[i]), Vector2.zero);
            draggable.hoverTags = new DHHoverTag[hovers == null ? 0 : hovers.Length];
            for (int i = 0; i < draggable.hoverTags.Length; i++)
                draggable.hoverTags[i] = new DHHoverTag { hoverTag = Tag(hovers[i]) };
            return draggable;
        }

        // A particle system on a child of its own that waits to be played.
        static ParticleSystem Particles(GameObject parent, string name)
        {
            ParticleSystem particles = Build.Child(parent, name).AddComponent<ParticleSystem>();
            ParticleSystem.MainModule main = particles.main;
            main.playOnAwake = false;
            return particles;
        }

        // A sprite on a child of its own.
        static SpriteRenderer Part(GameObject parent, string name, float x, float y, float w = 0.3f, float h = 0.3f)
        {
            return Build.Sprite(Build.Child(parent, name, x, y), name, (int)(w * 100), (int)(h * 100), SpriteLayer.S_INTERACTIVE, 1);
        }

        static GameObject SpritesOf(Component draggable)
        {
            return draggable.transform.Find("Sprites").gameObject;
        }

        static DHTagsDefinitions.SensitiveType Tag(string name)
        {
            return new DHTagsDefinitions.SensitiveType { name = name };
        }
    }
}
