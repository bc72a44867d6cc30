/*
 * Mirrors a watering can while it is dragged over the socket beneath this object, depending on the
 * sign of its watering point and the chosen side. Start finds the child DHSocket, or disables
 * itself if there is none, and hooks enter, exit and ignore callbacks; OnDestroy unhooks them.
 * Enter and exit each test the sign of the can's watering point against side and call SwitchSide,
 * which flips the can's visuals and pouring values in one step.
 */
using Dollhouse.Core;
using Dollhouse.Extensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Dollhouse.Custom {
    public class DHCHomeFlipWateringCan : DHMonoBehaviour {
        DHSocket me;
        /// <summary>
        /// Right expects a positive watering point x while over the socket, Left a negative one.
        /// </summary>
        public Side side;
        public enum Side {
            Left = 0, Right
        }
        IEnumerator Start() {
            me = GetComponentInChildren<DHSocket>();
            if (null == me) {
                print(name + "doesn't have DHSocket! Script turns off.");
                enabled = false;
                yield break;
            }

            me.OnDraggableEnterOverMe += Me_OnDraggableEnterOverMe;
            me.OnDraggableExitOverMe += Me_OnDraggableExitOverMe;
            me.draggableIgnoreInterogations += Ignores;

            yield return null;
        }

        /// <summary>
        /// True for any draggable without a DHEWateringCan, so only watering cans are left
        /// unignored by the socket.
        /// </summary>
        bool Ignores(DHDraggableObject draggable,Vector2 position) {
            return null == draggable.GetComponent<DHEWateringCan>();
        }

        /// <summary>
        /// Exit flips the can back when its watering point still has the sign that entering over
        /// this side gave it.
        /// </summary>
        void Me_OnDraggableExitOverMe(object sender, DHDraggableObject draggable, UnityEngine.Vector2 position) {
            DHEWateringCan wateringCan = draggable.GetComponent<DHEWateringCan>();
            if(null != wateringCan) {
                if(wateringCan.wateringPoint.x > 0 && side == Side.Right || wateringCan.wateringPoint.x < 0 && side == Side.Left) {
                    SwitchSide(draggable, wateringCan);
                }
            }
        }

        void Me_OnDraggableEnterOverMe(object sender, DHDraggableObject draggable, UnityEngine.Vector2 position) {
            DHEWateringCan wateringCan = draggable.GetComponent<DHEWateringCan>();
            if (null != wateringCan) {
                if(wateringCan.wateringPoint.x < 0 && side == Side.Right || wateringCan.wateringPoint.x>0 && side == Side.Left) {
                    SwitchSide(draggable, wateringCan);
                }
            }
        }

        /// <summary>
        /// Negating x of each child's scale and position, the target point, the watering point,
        /// both tilts and the water sprite scale is its own inverse, so a second call restores the
        /// can.
        /// </summary>
        void SwitchSide(DHDraggableObject draggable, DHEWateringCan wateringCan) {
            for (var i = 0; i < draggable.Sprites.transform.childCount; i++) {
                draggable.Sprites.transform.GetChild(i).localScale = new Vector3(-draggable.Sprites.transform.GetChild(i).localScale.x, draggable.Sprites.transform.GetChild(i).localScale.y, draggable.Sprites.transform.GetChild(i).localScale.z);
                draggable.Sprites.transform.GetChild(i).localPosition = new Vector3(-draggable.Sprites.transform.GetChild(i).localPosition.x, draggable.Sprites.transform.GetChild(i).localPosition.y, draggable.Sprites.transform.GetChild(i).localPosition.z);
            }
            if (null != wateringCan.targetPoint) {
                wateringCan.targetPoint.transform.localPosition = new Vector3(-wateringCan.targetPoint.transform.localPosition.x, wateringCan.targetPoint.transform.localPosition.y, wateringCan.targetPoint.transform.localPosition.z);
            }
            wateringCan.wateringPoint.x *= -1;
            wateringCan.startTilt *= -1;
            wateringCan.endTilt *= -1;
            wateringCan.waterSprite.transform.localScale = new Vector2(-wateringCan.waterSprite.transform.localScale.x, wateringCan.waterSprite.transform.localScale.y);
            // Stops only coroutines started on this component, not the can's.
            StopAllCoroutines();
        }



        void OnDestroy() {
            if (null == me) {
                return;
            }
            me.OnDraggableEnterOverMe -= Me_OnDraggableEnterOverMe;
            me.OnDraggableExitOverMe -= Me_OnDraggableExitOverMe;
            me.draggableIgnoreInterogations -= Ignores;
        }
    }
}
