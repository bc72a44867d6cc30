/*
 * Plays a looping scribble sound while the pen is dragged over a clickable object named
 * BookMuseumStanding on the L_INTERACTIVE layer. While it writes, the pen is turned to 90 degrees.
 * soundIsPlaying makes a drag event act only when the state changes, so the sound is not restarted
 * every frame. Releasing the pen or re-enabling it stops the sound.
 */
using Dollhouse.Core;
using UnityEngine;
namespace Dollhouse.Extensions
{
    public class DHEMuseumPen : DHInteractive
    {
        public AudioClip scriblingSound;
        public DHAudioController ac;
        public bool soundIsPlaying;

        private void OnEnable()
        {
            // On the first enable Start has not run yet, so ac is still unset and nothing is
            // stopped.
            if (ac != null)
            {
                ac.Stop();
                soundIsPlaying = false;
            }
        }
        void Start()
        {
            // The controller is 3D, follows this transform and is set to loop, but stays silent
            // until a drag reaches the book.
            ac = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(scriblingSound, is3D: true, target: transform); 
            if (ac == null) { Debug.Log("Ac is null, please contact me."); return; }
                ac.LockZToCamera = true;
            ac.Loop = true;
            ac.Stop();
        }
        protected override void OnPointerDrag(object sender, Vector2 position)
        {

            // A zero-length RaycastAll collects every interactive-layer collider under the pen's
            // position, not just the topmost.
            RaycastHit2D[] _touches = Physics2D.RaycastAll(transform.position, Vector2.zero, 1.0f, LayerMask.GetMask(new string[] { "L_INTERACTIVE" }));
            var foundOpenBook = false;
            foreach (RaycastHit2D _rayHit in _touches)
                if (_rayHit.transform.GetComponent<DHClickableObject>() != null)
                {
                    if (_rayHit.transform.name == "BookMuseumStanding" && foundOpenBook == false )
                    {
                        foundOpenBook = true;
                        break;
                    }
                }

            if (foundOpenBook && soundIsPlaying == false)
            {
                    soundIsPlaying = true;
                    ac.Play();
                    transform.localEulerAngles = new Vector3(0, 0, 90);

            }else if (!foundOpenBook && soundIsPlaying == true) {
                soundIsPlaying = false;
                ac.Stop();
                transform.localEulerAngles = Vector3.zero;
            }
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            base.OnPointerUp(sender, position);
            soundIsPlaying = false;
            ac.Stop();
            // The upright rotation is restored only when the pen is outside a socket, so a
            // socketed pen keeps its angle.
            if (GetComponentInParent<DHSocket>()==null)
                transform.localEulerAngles = Vector3.zero;
        }
    }
}
