// Small helpers for the scene builders: objects are made under inactive roots and woken together once the
// scene is whole, as a scene loads.
using System.Collections.Generic;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Start
{
    public static class Build
    {
        static readonly List<GameObject> asleep = new List<GameObject>();

        // A root that stays asleep until Wake.
        public static GameObject Root(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            asleep.Add(go);
            return go;
        }

        public static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        public static SpriteRenderer Sprite(GameObject go, string sprite, int width = 100, int height = 100, SpriteLayer layer = SpriteLayer.Default, int order = 0)
        {
            SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
            renderer.sprite = Art.Sprite(sprite, width, height);
            renderer.sortingLayerName = layer.ToString();
            renderer.sortingOrder = order;
            return renderer;
        }

        public static BoxCollider2D Box(GameObject go, float width, float height, int layer, bool trigger)
        {
            go.layer = layer;
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            box.isTrigger = trigger;
            return box;
        }

        public static void Wake()
        {
            foreach (GameObject go in asleep.ToArray())
                if (go != null)
                    go.SetActive(true);
            asleep.Clear();
        }
    }
}
