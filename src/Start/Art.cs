// Placeholder art: the first commit holds no art, so sprites are blank textures of a plausible size with the
// names the code looks up, and audio clips are silent clips with a length.
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Start
{
    public static class Art
    {
        static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

        // A blank sprite of width x height pixels at 100 pixels a unit, pivot at its centre.
        public static Sprite Sprite(string name, int width = 100, int height = 100)
        {
            Sprite sprite;
            if (!sprites.TryGetValue(name, out sprite) || sprite == null)
            {
                Texture2D texture = new Texture2D(width, height);
                texture.name = name;
                sprite = UnityEngine.Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 100f);
                sprite.name = name;
                sprites[name] = sprite;
            }
            return sprite;
        }

        // A silent clip of that length.
        public static AudioClip Clip(string name, float seconds = 1f)
        {
            AudioClip clip;
            if (!clips.TryGetValue(name, out clip) || clip == null)
            {
                clip = AudioClip.Create(name, (int)(seconds * 8000), 1, 8000, false);
                clips[name] = clip;
            }
            return clip;
        }

        // Every sprite and clip made so far (the house's ResourcesContainer lists them).
        public static IEnumerable<Object> All()
        {
            foreach (Sprite sprite in sprites.Values)
                yield return sprite;
            foreach (AudioClip clip in clips.Values)
                yield return clip;
        }
    }
}
