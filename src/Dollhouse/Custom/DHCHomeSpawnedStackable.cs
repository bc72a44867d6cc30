/*
 * Keeps freshly spawned stackable draggables from having anything stacked on them until they are
 * first pressed. Every spawner in spawners reports new draggables; those with DHEStackable get
 * canStackOnTopOfThis turned off and are tracked in draggables with a pointer-down hook.
 */
using Dollhouse.Core;
using Dollhouse.Extensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Custom {
    public class DHCHomeSpawnedStackable : DHMonoBehaviour {
        public List<DHConstantSpawner> spawners;
        public List<DHDraggableObject> draggables;


        IEnumerator Start() {
            foreach (DHConstantSpawner spawner in spawners) {
                spawner.OnDraggableSpawned += Item_OnDraggableSpawned;
            }
            yield return null;
        }

        void Item_OnDraggableSpawned(object sender, DHDraggableObject draggable) {
            DHEStackable stackable = draggable.GetComponent<DHEStackable>();
            if (null != stackable) {
                stackable.canStackOnTopOfThis = false;
                draggable.OnPointerDown += Draggable_OnPointerDown;
                draggables.Add(draggable);
            }
        }
        /// <summary>
        /// The first press restores stacking, unhooks itself and drops the draggable from tracking,
        /// so it runs once per spawn.
        /// </summary>
        void Draggable_OnPointerDown(object sender, Vector2 position) {
            DHDraggableObject myDraggable = sender as DHDraggableObject;
            DHEStackable stackable = myDraggable.GetComponent<DHEStackable>();
            stackable.canStackOnTopOfThis = true;
            myDraggable.OnPointerDown -= Draggable_OnPointerDown;
            draggables.Remove(myDraggable);
        }
        void OnDestroy() {
            foreach (DHConstantSpawner spawner in spawners) {
                spawner.OnDraggableSpawned -= Item_OnDraggableSpawned;
            }
            // Only still-unpressed draggables remain here to unhook.
            foreach (DHDraggableObject child in draggables) {
                child.OnPointerDown -= Draggable_OnPointerDown;
            }
        }
    }
}
