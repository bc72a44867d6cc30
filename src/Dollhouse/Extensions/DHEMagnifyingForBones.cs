/*
 * Shows a highlighted copy of a dino bone while this object is held over that bone, and plays a
 * sound when it does. Start makes, for every DHEDinoBones it finds, one inactive copy at the
 * bone's position. Each copy is set to the bone's last state, made non-colliding and kinematic,
 * drawn on top with mat, and keyed by its bone in shaders. OnPointerHold shows a copy when its
 * bone qualifies and hides every copy otherwise. OnPointerUp hides them all. Start has to run
 * before any hold, since the dictionary is built there.
 */
using Dollhouse.Core;
using UnityEngine;
using System.Collections.Generic;

namespace Dollhouse.Extensions
{
    public class DHEMagnifyingForBones : DHInteractive
    {
        /// <summary>
        /// Maps each original bone to its inactive highlight copy.
        /// </summary>
        Dictionary<DHEDinoBones, GameObject> shaders;
        public Material mat;
        public AudioClip foundSound;
        public bool hasFound;

        public RGameObject secondFloorRndObj;
        public RGameObject caveRndObj;

        protected override void OnPointerHold(object sender, Vector2 position)
        {
            base.OnPointerHold(sender, position);

            // A zero direction makes the raycast act as a point test at this object's position,
            // limited to the L_INTERACTIVE layer.
            RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.zero, 1, LayerMask.GetMask("L_INTERACTIVE"));
            if (hit.transform)
            {
                DHEDinoBones related = hit.transform.GetComponent<DHEDinoBones>();
                if (related)
                {
                    // The copy sits where the bone was at Start, so this holds only while an
                    // unmoved bone is still within 1 unit of that spot.
                    if (!related.hasBeenMoved && Vector2.Distance(related.transform.position, shaders[related].transform.position) < 1f)
                    {
                        shaders[related].SetActive(true);
                        // hasFound makes the sound play once per find; any miss below clears it so
                        // the next find plays again.
                        if (!hasFound)
                        {
                            DHSoundManager.Instance.Play(foundSound);
                            hasFound = true;
                        }
                    }
                    else
                    {
                        hasFound = false;
                        SetAllShaderInactive();
                    }
                }
                else
                {
                    hasFound = false;
                    SetAllShaderInactive();
                }
            }
            else
            {
                hasFound = false;
                SetAllShaderInactive();
            }
        }
        protected override void OnPointerUp(object sender, Vector2 position)
        {
            base.OnPointerUp(sender, position);
            SetAllShaderInactive();
            hasFound = false;
        }

        void SetAllShaderInactive()
        {
            foreach (KeyValuePair<DHEDinoBones, GameObject> pair in shaders)
            {
                pair.Value.SetActive(false);
            }
        }

        void Start()
        {
            // The dictionary is rebuilt at Start, and a bone reported twice gets one copy only.
            shaders = new Dictionary<DHEDinoBones, GameObject>();
            foreach (DHEDinoBones dhe in DHUtilities.FindAllComponentsOfType<DHEDinoBones>())
            {
                if (!shaders.ContainsKey(dhe))
                {
                    GameObject newOb = Instantiate(dhe, dhe.transform.parent);
                    newOb.transform.position = dhe.transform.position;
                    newOb.GetComponent<BoxCollider2D>().enabled = false;
                    newOb.GetComponent<Rigidbody2D>().isKinematic = true;
                    // The copy is set to the last entry of states, so the highlight shows the
                    // bone's final state.
                    newOb.GetComponent<DHEDinoBones>().SetToState(newOb.GetComponent<DHEDinoBones>().states.Length - 1);
                    newOb.SetActive(false);
                    // DontSave keeps these runtime copies from being saved with the scene.
                    newOb.hideFlags = HideFlags.DontSave;
                    Object.Destroy(newOb.GetComponent<DHEDinoBones>());
                    // Sorting order 30000 places the copy above other objects on the interactive
                    // layer.
                    newOb.GetComponent<DHDraggableObject>().UpdateSorting(30000, SpriteLayer.L_INTERACTIVE);
                    //Change material
                    foreach (SpriteRenderer sr in newOb.GetComponentsInChildren<SpriteRenderer>())
                    {
                        sr.material = mat;
                    }

                    shaders.Add(dhe, newOb);
                }
            }
        }
    }
}
