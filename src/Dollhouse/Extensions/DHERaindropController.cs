/*
 * Drops raindrops one after another at random intervals. Start waits until the first RGameObject
 * is assigned, collects the DHERainDrop from each entry, hides them all and then schedules
 * DropRain. Each DropRain call activates and drops the next raindrop. Once all have fallen, it
 * resets every drop under this object, hidden with its collider off, and the cycle starts again.
 * Before a save, all drops are brought back here and activated.
 */
using System.Collections;
using System.Collections.Generic;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHERaindropController : DHMonoBehaviour
    {
        public List<RGameObject> rainRCompList;

        private List<DHERainDrop> rainDrops;
        /// <summary>
        /// Index of the next drop to release; it equals rainDrops.Count once the round is done.
        /// </summary>
        private int current = 0;

        private void RandomTimeDrop()
        {
            // CancelInvoke clears any pending call on this component before the new one is
            // scheduled.
            CancelInvoke();
            // The integer Random.Range excludes its maximum, so the delay is 2, 3 or 4 seconds.
            Invoke("DropRain", Random.Range(2, 5));
        }

        void DropRain()
        {
            if (current < rainDrops.Count)
            {
                rainDrops[current].gameObject.SetActive(true);
                rainDrops[current].GetObject<DHDraggableObject>().BeginDrop();
                current++;
            }

            else
            {
                // A reset call releases nothing; the next drop falls on the following call.
                current = 0;

                foreach (DHERainDrop a in rainDrops)
                {
                    a.transform.SetParent(transform);
                    a.transform.localPosition = Vector3.zero;
                    a.gameObject.SetActive(false);

                    var sg = a.GetComponent<DHDraggableObject>().SortingGroup;

                    // Each drop gets sorting order 500 on the interactive layer again.
                    sg.sortingOrder = 500;
                    sg.sortingLayerName = SpriteLayer.S_INTERACTIVE.ToString();

                    a.GetComponent<DHPhysics>().DraggableCollider.enabled = false;
                }
            }

            Invoke("DropRain", Random.Range(2, 5));
        }

        IEnumerator Start()
        {
            DHSharing.Instance.onBeforeSave += HandleBeforeSave;

            // Only the first entry is waited on; the rest are read as soon as it becomes assigned.
            while (!rainRCompList[0].IsAssigned())
            {
                yield return null;
            }

            rainDrops = new List<DHERainDrop>();

            for (int i = 0; i < rainRCompList.Count; i++)
            {
                rainDrops.Add((DHERainDrop)rainRCompList[i].Target.GetComponent<DHERainDrop>());
                rainDrops[i].gameObject.SetActive(false);
            }

            RandomTimeDrop();
        }

        void OnDestroy()
        {
            DHSharing.Instance.onBeforeSave -= HandleBeforeSave;
        }

        void HandleBeforeSave()
        {
            // A save that happens before Start has collected the drops does nothing.
            if (rainDrops == null)
                return;

            foreach (DHERainDrop dhInteractive in rainDrops)
            {
                dhInteractive.transform.SetParent(transform);
                dhInteractive.transform.localPosition = Vector3.zero;
                // The drops stay active for the save, unlike the hidden state they normally rest
                // in.
                dhInteractive.gameObject.SetActive(true);
            }
        }


    }
}
