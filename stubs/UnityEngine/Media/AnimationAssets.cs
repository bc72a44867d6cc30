// Stand-in for UnityEngine's RuntimeAnimatorController, AnimationClip and Avatar (not Unity): named assets with clip lengths.

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] clips = new AnimationClip[0];

        internal RuntimeAnimatorController() { }

        public AnimationClip[] animationClips => (AnimationClip[])clips.Clone();

        // The clip whose name is the state's name, or null.
        internal AnimationClip FindClip(string stateName)
        {
            foreach (var c in clips)
                if (c != null && c.name == stateName)
                    return c;
            return null;
        }
    }

    public sealed class AnimationClip : Object
    {
        internal float clipLength = 1f;

        public AnimationClip() { }

        public float length => clipLength;
        public WrapMode wrapMode { get; set; }
    }

    public class Avatar : Object
    {
        internal Avatar() { }
    }
}
