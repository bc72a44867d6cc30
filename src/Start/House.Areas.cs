// The area rooms' own behaviours (src/Dollhouse/Custom): the hotel, cinema, museum, grandparents' and preschool
// machines and games, and the home behaviours in the preschool's right half; each object holds what its code reads.
using System.Linq;
using Dollhouse.Core;
using StandIn;
using UnityEngine;

namespace Dollhouse.Start
{
    public static partial class HouseScene
    {
        static partial void AddAreas()
        {
            HouseAreas.AddHotel(Rooms["Hotel"].gameObject);
            HouseAreas.AddCinema(Rooms["Cinema"].gameObject);
            HouseAreas.AddMuseum(Rooms["Museum"].gameObject);
            HouseAreas.AddGrandparents(Rooms["Grandparents"].gameObject);
            HouseAreas.AddPreschool(Rooms["Preschool"].gameObject);
        }
    }

    static partial class HouseAreas
    {
        // A tappable thing: a sprite, a trigger box on the interactive layer and a clickable, answered by T.
        static T Tappable<T>(GameObject parent, string name, float x, float y, float w = 1f, float h = 1f) where T : Component
        {
            GameObject go = Dollhouse.Start.Build.Child(parent, name, x, y);
            Dollhouse.Start.Build.Sprite(go, name, (int)(w * 100), (int)(h * 100), SpriteLayer.Interactive);
            Dollhouse.Start.Build.Box(go, w, h, PhysicsLayer.L_INTERACTIVE(), true);
            if (!typeof(DHClickableObject).IsAssignableFrom(typeof(T)))
                go.AddComponent<DHClickableObject>();
            return go.AddComponent<T>();
        }

        // An animator whose controller holds those states (the first is the default one).
        static Animator Animated(GameObject go, params string[] states)
        {
            Animator animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = MediaAssets.Controller(go.name, states.Select(s => MediaAssets.Clip(s, 1f)).ToArray());
            return animator;
        }

        static T Identified<T>(T component, int id) where T : Component
        {
            component.gameObject.AddComponent<DHIdentifier>().ID = id;
            return component;
        }

        static DHTagsDefinitions.SensitiveType Tag(string name)
        {
            return new DHTagsDefinitions.SensitiveType { name = name };
        }

        static DHSocket Socket(GameObject parent, string name, float x, float y, float w, float h, string tag)
        {
            GameObject go = Dollhouse.Start.Build.Child(parent, name, x, y);
            Dollhouse.Start.Build.Box(go, w, h, PhysicsLayer.L_INTERACTIVE(), true);
            DHSocket socket = go.AddComponent<DHSocket>();
            socket.socketTag = Tag(tag);
            return socket;
        }

        // A draggable that goes into sockets of that tag: a grab trigger, a box to stand on, its Sprites.
        static DHDraggableObject Draggable(GameObject parent, string name, float x, float y, string tag, int id = 0, float w = 0.6f, float h = 0.6f)
        {
            GameObject go = Dollhouse.Start.Build.Child(parent, name, x, y);
            go.AddComponent<DHIdentifier>().ID = id;
            go.AddComponent<Rigidbody2D>();
            Dollhouse.Start.Build.Box(go, w, h, PhysicsLayer.L_INTERACTIVE(), true);
            go.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
            go.AddComponent<DHPhysics>().placementLayers = 1 << PhysicsLayer.L_FLOOR();
            GameObject sprites = Dollhouse.Start.Build.Child(go, "Sprites");
            sprites.AddComponent<DHSprites>();
            Dollhouse.Start.Build.Sprite(sprites, name, (int)(w * 100), (int)(h * 100), SpriteLayer.S_INTERACTIVE);
            DHDraggableObject draggable = go.AddComponent<DHDraggableObject>();
            draggable.socketTags = new[] { new DHSocketTag(Tag(tag), Vector2.zero) };
            draggable.hoverTags = new DHHoverTag[0];
            return draggable;
        }

        // A particle system that waits to be played.
        static ParticleSystem Particles(GameObject go)
        {
            ParticleSystem particles = go.AddComponent<ParticleSystem>();
            ParticleSystem.MainModule main = particles.main;
            main.playOnAwake = false;
            return particles;
        }

        // A particle system prefab, as DHEInstantiateParticleSystem and the cannon ball instantiate.
        static GameObject ParticlePrefab(string name)
        {
            return Host.Prefab(name, go => Particles(go));
        }
    }
}
