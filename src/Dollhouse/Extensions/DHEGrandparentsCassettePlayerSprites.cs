/*
 * Drives a cassette player's door and speaker animators by playing named states, and records
 * whether the door was last opened or closed.
 */
using Dollhouse.Core;
using Dollhouse.Extensions;
using FastSerializer;
using NewtonsoftJson = Newtonsoft.Json.JsonSerializer;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEGrandparentsCassettePlayerSprites : MonoBehaviour{
        public Animator door;
        public Animator speaker;

        /// <summary>
        /// Reflects the last door call, not the animation's progress.
        /// </summary>
        bool doorIsOpen = false;

        public void OpenDoor(){
            door.Play("Open");
            doorIsOpen = true;
        }
        public void CloseDoor(){
            door.Play("Close");
            doorIsOpen = false;
        }
        public void PlaySpeaker(){
            speaker.Play("Play");
        }
        public void StopSpeaker(){
            speaker.Play("Default");
        }
    }
}
