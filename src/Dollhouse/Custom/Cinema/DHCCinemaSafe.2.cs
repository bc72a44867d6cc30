/*
 * A component with no methods that holds safe state. It has a click count starting at 0, an isOpen
 * flag starting false, an Animator, the door's BoxCollider2D and separate open and close clips.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Custom.Cinema
{
    [FastSerializerIncludeObject(typeof(DHCCinemaSafe))]
    public class DHCCinemaSafe : RComponent
    {
        public int clickNr = 0;

        public Animator anim;
        public BoxCollider2D doorBoxCollider;

        public AudioClip openSound;
        public AudioClip closeSound;
        public bool isOpen = false;
    }
}
