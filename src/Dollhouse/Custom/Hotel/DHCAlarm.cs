/*
 * Plays the "ring" state on this object's Animator each time a pointer is released over it; a
 * pointer press does nothing.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.API;
using Dollhouse.Extensions;
using Dollhouse.Custom;
using Dollhouse.VR;

namespace Dollhouse.Custom.Hotel
{
    public class DHCAlarm : DHInteractive
    {
        Animator anim;
        DHClickableObject click;

        void Start()
        {
            // OnPointerUp uses this cached Animator, so the Animator must be on the same
            // GameObject.
            anim = this.GetComponent<Animator>();
        }
        protected override void OnPointerUp(object sender, Vector2 position)
        {
            print("click");
            anim.Play("ring");
        }
        protected override void OnPointerDown(object sender, Vector2 postition)
        {
        }
    }
}
