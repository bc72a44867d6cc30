// Stand-in for UnityEngine's AudioListener (not Unity): the ears; a global volume and a global pause.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        static bool paused;

        public static float volume { get; set; } = 1f;

        // While set, sources that don't ignore the listener pause stop advancing.
        public static bool pause
        {
            get => paused;
            set
            {
                if (value == paused)
                    return;
                AudioSource.FoldAll();
                paused = value;
            }
        }
    }
}
