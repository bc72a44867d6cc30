/*
 * Toggles a set of objects when this interactive is pressed: objects carrying a
 * DHEInstantiateParticleSystem have the emission of every particle system under it toggled, and
 * the rest are activated or deactivated. An optional DHCHomeSoundController is toggled on the same
 * press.
 */
using System.Collections;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom {

    public class DHCHomeOnClickObject : DHInteractive {

        public GameObject[] gameobjects;
        public DHCHomeSoundController soundController;

        IEnumerator Start() {
            MyInit();
            yield return null;
        }

        void MyInit() {
            if (null != soundController) {
                // Reapplies the controller's current playing state at start.
                soundController.HandleSound(soundController.isPlaying);
            }
            foreach (GameObject child in gameobjects) {
                Extensions.DHEInstantiateParticleSystem iPs = child.GetComponent<Extensions.DHEInstantiateParticleSystem>();
                if (null != iPs && iPs.isPlaying == true) {
                    // Pre-flipping isPlaying means SetPs flips it back to true while toggling each
                    // child emission once.
                    iPs.isPlaying = !iPs.isPlaying;
                    SetPs(iPs);
                }
            }
        }

        protected override void OnPointerDown(object sender, Vector2 position) {
            if (null != soundController) {
                soundController.HandleSound(!soundController.isPlaying);
            }
            foreach(GameObject child in gameobjects) {
                // SetPs returns false when the object has no particle instantiator, which selects
                // the SetActive toggle.
                if (!SetPs(child.GetComponent<Extensions.DHEInstantiateParticleSystem>())) {
                    child.SetActive(!child.activeSelf);
                }
            }

        }

        bool SetPs(Extensions.DHEInstantiateParticleSystem iPs) {
            if (null != iPs) {
                iPs.isPlaying = !iPs.isPlaying;
                // GetComponentsInChildren includes the root system itself.
                ParticleSystem[] psChildren = iPs.ParticleSystem.GetComponentsInChildren<ParticleSystem>();
                foreach(ParticleSystem ps in psChildren) {
                    var psEm = ps.emission;
                    psEm.enabled = !psEm.enabled;
                    if (null != ps.GetComponent<DHCHomeOnClickParticle>()) {
                        DHCHomeOnClickParticle onClickPs = ps.GetComponent<DHCHomeOnClickParticle>();
                        // Turning emission off passes the system's main duration to
                        // DisableListener; turning it on passes 0 to EnableListener.
                        if (psEm.enabled == false) {
                            onClickPs.DisableListener(ps.main.duration);
                        }
                        else {
                            onClickPs.EnableListener(0f);
                        }
                    }
                }
                return true;
            }
            return false;
        }
    }
}
