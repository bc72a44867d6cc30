// Stand-in helper (not Unity): lets the start and the tests make the animation assets Unity would load from disk.
using UnityEngine;

namespace StandIn
{
    public static class MediaAssets
    {
        // An animation clip of the given length in seconds.
        public static AnimationClip Clip(string name, float length)
        {
            var clip = new AnimationClip();
            clip.name = name;
            clip.clipLength = length;
            return clip;
        }

        // A controller whose states are the clips (a state plays for its clip's length).
        public static RuntimeAnimatorController Controller(string name, params AnimationClip[] clips)
        {
            var c = new RuntimeAnimatorController();
            c.name = name;
            c.clips = clips == null ? new AnimationClip[0] : (AnimationClip[])clips.Clone();
            return c;
        }

        // An avatar asset (state only).
        public static Avatar Avatar(string name)
        {
            var a = new Avatar();
            a.name = name;
            return a;
        }
    }
}
