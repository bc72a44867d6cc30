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

        // A UI rectangle at (x, y) from its parent's centre, with an image when a sprite is named.
        public static RectTransform Ui(GameObject parent, string name, float x, float y, float width, float height, string sprite)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            RectTransform rect = (RectTransform)go.transform;
            rect.sizeDelta = new Vector2(width, height);
            rect.anchoredPosition = new Vector2(x, y);
            if (sprite != null)
                go.AddComponent<UnityEngine.UI.Image>().sprite = Art.Sprite(sprite, (int)Mathf.Max(width, 1f), (int)Mathf.Max(height, 1f));
            return rect;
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
