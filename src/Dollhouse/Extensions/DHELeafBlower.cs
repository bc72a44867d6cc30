/*
 * Leaf blower that clears a leaf group after sustained blowing. Each hold event does a point test
 * at `targetPoint` on the L_SOCKET layer for a socket whose tag name matches `socket`. That socket
 * must also carry a `DHEGrandparentsLeafGroupForLeafSocket`. When the group can be blown, the
 * particle and looped sound start and `BlowLeaf` is scheduled after `blowingTime`. Leaving the
 * socket or releasing the blower stops both and cancels the pending call. `Start` must run before
 * input, since the handlers use the allocated audio controller and the particle.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHELeafBlower : DHInteractive
    {
        public AudioClip leafBlowerSound;

        public DHEInstantiateParticleSystem leafParticleInst;

        public Transform targetPoint;

        public float blowingTime;

        public DHSocketTag socket;

        private DHEGrandparentsLeafGroupForLeafSocket leafGroup;

        private DHSocket lastSocket;

        /// <summary>
        /// Ensures `BlowLeaf` is scheduled once per blow; `BlowLeaf` clears it so the next cycle
        /// can schedule again.
        /// </summary>
        private bool alreadyCalled;

        private bool alreadyCalled2;

        private bool isOver;

        private DHAudioController leafBlowerSoundsAc;

        private ParticleSystem leafParticle;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            leafParticle.Stop();
            alreadyCalled2 = false;
            alreadyCalled = false;
            lastSocket = null;
            isOver = false;
            leafBlowerSoundsAc.Stop();
            CancelInvoke("BlowLeaf");
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
        }

        protected override void OnPointerHold(object sender, Vector2 position)
        {
            // A zero direction and zero distance make this a point overlap test.
            RaycastHit2D[] hits = Physics2D.RaycastAll(this.targetPoint.position, Vector2.zero, 0f, LayerMask.GetMask(new string[]
            {
                "L_SOCKET"
            }));
            isOver = false;
            leafGroup = null;
            foreach (RaycastHit2D raycastHit2D in hits)
            {
                if (raycastHit2D.collider != null && raycastHit2D.collider.GetComponent<DHSocket>() != null)
                {
                    lastSocket = raycastHit2D.collider.GetComponent<DHSocket>();
                    // `leafGroup` is assigned inside the condition, so it keeps a value only for a
                    // matching socket that has a leaf group.
                    if (lastSocket.socketTag.name == this.socket.socketTag.name && (leafGroup = lastSocket.GetComponent<DHEGrandparentsLeafGroupForLeafSocket>()) != null)
                    {
                        this.isOver = true;
                        break;
                    }
                }
                // A non-matching hit clears the state before the next hit is checked. `lastSocket`
                // still keeps the last socket seen.
                isOver = false;
                leafGroup = null;
            }
            if (this.isOver && this.leafGroup != null && this.leafGroup.canBeBlown && leafGroup.canBeBlown)
            {
                if (this.alreadyCalled == false)
                {
                    this.alreadyCalled = true;
                    if (leafGroup.canBeBlown)
                    {
                        leafParticle.Play();
                        leafBlowerSoundsAc.Play();
                        // For example, with `blowingTime` 2, `BlowLeaf` fires after 2 s of
                        // continuous hovering. Moving off earlier cancels it through the else
                        // branch.
                        Invoke("BlowLeaf", this.blowingTime);
                    }
                }
            }
            else
            {
                this.alreadyCalled = false;
                leafParticle.Stop();
                leafBlowerSoundsAc.Stop();
                CancelInvoke("BlowLeaf");
            }
        }

        private void Start()
        {
            leafBlowerSoundsAc = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(this.leafBlowerSound, false, false, null);
            // Looping keeps the sound going until one of the `Stop` calls.
            leafBlowerSoundsAc.Loop = true;
            leafParticle = leafParticleInst.ParticleSystem;
        }

        private void BlowLeaf()
        {
            // Clearing the flag lets the next hold frame schedule another blow if the group can
            // still be blown. The particle and sound keep running in between.
            leafGroup.BlowingLeaf();
            alreadyCalled = false;
        }
    }
}
