/*
 * Shows preview copies of this object at each place it can go: a pointer down clones it into every
 * matching socket position, and a pointer up destroys those clones. OnPointerDown checks each
 * DHSocket in the scene whose tag name equals the configured one. Inside that socket it looks for
 * a DHSimpleSensitiveTarget child whose ID matches this object's draggable identifier, places a
 * copy there and gives all of the copy's sprites shaderMat. Start has to run first, because it
 * creates the list that both handlers use.
 */
using System.Collections.Generic;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEPlaceInSocket : DHInteractive
    {
        /// <summary>
        /// Only the name of its socketTag is read, and that name selects which scene sockets get a
        /// preview.
        /// </summary>
        public DHSocketTag socket;
        public Material shaderMat;
        /// <summary>
        /// Holds the clones made by OnPointerDown; OnPointerUp destroys each one.
        /// </summary>
        private List<GameObject> destroyGoGP;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            foreach (GameObject go in destroyGoGP)
            {
                Destroy(go);
            }
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            bool targetFound = false;
            DHSocket socketTemp;

            foreach (var item in FindObjectsOfType(typeof(DHSocket)))
            {
                socketTemp = (DHSocket)item;

                // Sockets are matched by tag name, so several sockets with the same tag each get
                // their own preview.
                if (socketTemp.socketTag.name == socket.socketTag.name)
                {
                    Transform target = null;

                    if (socketTemp.GetComponentInChildren<DHSimpleSensitiveTarget>() != null)
                    {
                        print("im never here");
                        foreach (var child in socketTemp.GetComponentsInChildren<DHSimpleSensitiveTarget>())
                        {
                            // The break stops at the first target with this ID, so one socket
                            // yields at most one clone.
                            if (child.ID.ID == GetComponent<DHDraggableObject>().GetIdentifier().ID)
                            {
                                print(socketTemp.name + " " + child.name + " " + child.ID.ID + " " + GetComponent<DHDraggableObject>().GetIdentifier().ID);
                                target = child.transform;
                                targetFound = true;
                                break;
                            }
                        }

                        if (targetFound && target != null)
                        {
                            // Instantiate copies the whole object, this component included.
                            var go = Instantiate(gameObject);

                            var sprite = go.GetComponentInChildren<DHSprites>();
                            // Rotation goes onto the DHSprites child, while position and scale go
                            // onto the clone root after reparenting, so they are applied in the
                            // socket's local space.
                            sprite.transform.localEulerAngles = target.localEulerAngles;

                            go.transform.SetParent(socketTemp.transform);
                            go.transform.localPosition = target.localPosition;
                            go.transform.localScale = target.localScale;

                            foreach (SpriteRenderer sprre in go.GetComponentsInChildren<SpriteRenderer>())
                            {
                                sprre.material = shaderMat;
                            }

                            destroyGoGP.Add(go);
                            // Cleared so the next matching socket starts its own search.
                            targetFound = false;
                            target = null;
                        }
                    }
                }
            }
        }

        private void Start()
        {
            destroyGoGP = new List<GameObject>();
        }
    }
}
