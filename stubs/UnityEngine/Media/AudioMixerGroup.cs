// Stand-in for UnityEngine.Audio's AudioMixerGroup (not Unity): a named asset an AudioSource may point at.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup() { }
    }
}
