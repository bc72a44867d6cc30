/*
 * Lets a draggable duck swim back and forth in water after a switch is turned on. Socket events
 * with the tag in sock set isInWater. HandleSwitcher only acts while that is true: it toggles isOn
 * and, when switching on, measures the water's left and right edges with physics casts and starts
 * YMove between them. Leaving or being removed from the water socket while on turns the switch off
 * through HandleSwitcher and stops the movement and the looping sound.
 */
using UnityEngine;
using System.Collections;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEDuck : DHMonoBehaviour
	{
        public AudioClip duckSound;
        public Transform targetPoint;
        public DHClickableObject switcher;
        public DHSocketTag sock;
        private bool isOn = false;
        private DHDraggableObject duck;
        private bool isInWater = false;
        private DHAudioController duckSoundAc;
        private void Start()
        {
            duck = GetComponent<DHDraggableObject>();
            switcher.OnPointerDown += HandleSwitcher;
            duck.OnOverSocketRecieve += HandleSocketEnter;
            duck.OnRemovedFromSocket += HandleRemovedFromSocket;
            duck.OnOverSocketExit += HandleSocketExit;
            duck.OnPointerDown += HandleDuckMouseDown;
            duckSoundAc = DHSoundManager.Instance.AllocForCustomUse(duckSound, false, false);
            duckSoundAc.Loop = true;
        }

        private void HandleDuckMouseDown(object sender, Vector2 position)
        {
            
        }

        private void HandleSwitcher(object sender, Vector2 position)
        {
            if (isInWater)
            {
                isOn = !isOn;
                if (isOn)
                {
                    // A circle cast with zero direction, radius 0.4 and layer mask 16 returns a
                    // collider overlapping the duck, which is the body the duck swims in.
                    RaycastHit2D hit = Physics2D.CircleCast(transform.position, .4f, Vector2.zero, Mathf.Infinity, 16);

                    if (hit.collider!=null)
                    {
                        // Each probe starts 0.01 outside one side of that collider's bounds, at
                        // the duck's height, and casts back inward. The hit points then give the
                        // swimmable x range at that height.
                        Vector3 minPoint = new Vector3(hit.collider.bounds.min.x - .01f * 1, transform.position.y);
                        Vector3 maxPoint = new Vector3(hit.collider.bounds.max.x + .01f * 1, transform.position.y);
                        RaycastHit2D raycastMin = Physics2D.Raycast(minPoint, Vector2.right, Mathf.Infinity, 16);
                        RaycastHit2D raycastMax = Physics2D.Raycast(maxPoint, -Vector2.right, Mathf.Infinity, 16);

                        if (raycastMin.collider != null && raycastMax.collider != null)
                        {

                            StopAllCoroutines();
                            StartCoroutine(YMove(raycastMin.point.x, raycastMax.point.x));

                        }
                    }
                    // The switch animation turns on even when a cast misses and no movement
                    // starts.
                    switcher.GetComponent<Animator>().Play("On");
                    
                }
                else
                {
                    switcher.GetComponent<Animator>().Play("Default");
                    
                    StopAllCoroutines();
                    duckSoundAc.Stop();
                }
            }
        }

        private void HandleSocketEnter(object sender, DHSocket socket)
        {
            if (sock.socketTag.name == socket.socketTag.name)
            {
                isInWater = true;
            }
        }

        private void HandleSocketExit(object sender, DHSocket socket)
        {
            if (sock.socketTag.name == socket.socketTag.name)
            {
                // HandleSwitcher is called before isInWater is cleared because it ignores calls
                // while the duck is out of the water; with isOn true, it takes the off branch.
                if (isOn)
                {
                    duckSoundAc.Stop();
                    HandleSwitcher(this, Vector2.zero);
                    StopAllCoroutines();
                }
                isInWater = false;
            }
        }

        private void HandleRemovedFromSocket(object sender, DHSocket socket)
        {
            if (sock.socketTag.name == socket.socketTag.name)
            {
                duckSoundAc.Stop();
                StopAllCoroutines();
                if (isOn)
                {
                    HandleSwitcher(this, Vector2.zero);
                }
                isInWater = false;
            }
        }
        
        private IEnumerator YMove(float minX, float maxX)
        {
            print(isInWater);
            duckSoundAc.Play();
                // A positive x scale means swimming left: the duck steps 0.02 units each frame
                // until minX, then flips its scale to -1 and swims right until maxX, where the
                // scale returns to one. The step is per frame, so speed follows frame rate, for
                // example 1.2 units per second at 60 frames per second.
                while (isInWater)
                {	
                    if (transform.localScale.x>0f)
                    {
                        if (transform.position.x>minX)
                        {
                            transform.position -= new Vector3(.02f, 0, 0);
                        }else 
                        if (transform.position.x<=minX)
                        {
                            transform.localScale = new Vector3(-1, 1, 1);
                        }
                    }
                    else if (transform.position.x < maxX)
                    {
                         transform.position += new Vector3(.02f, 0, 0);
                    }else if(transform.position.x >= maxX)
                    {
                        transform.localScale = Vector3.one;
                    }
                    yield return null;
                }
        }
    }
}
