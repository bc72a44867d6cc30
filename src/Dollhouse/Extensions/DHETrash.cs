/*
 * Turns the DHSocket on the same object into a trash bin. Just before an object is received, it
 * starts shrinking. Once it is received, all shrink coroutines stop and a throw sound may play. At
 * end of frame the object is removed from the socket. A food item flagged destroyForever has its
 * GameObject destroyed; otherwise DestroyMe runs on nested draggables and then on the object
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHETrash : DHMonoBehaviour
    {
        #region Objects

        DHSocket socket;
        public AudioClip throwSound;
        List<Coroutine> scaleRoutines = new List<Coroutine>();
        #endregion

        void Awake()
        {
            Fill(ref socket);
            socket.OnReceivedObject += HandleOnReceivedObject;
            socket.OnBeforeReceivedObject += HandleOnBeforeReceivedObject;
        }

        void HandleOnBeforeReceivedObject(object sender, DHDraggableObject draggable)
        {
            scaleRoutines.Add(StartCoroutine(ScaleDown(draggable.transform)));
        }

        void HandleOnReceivedObject(object sender, DHDraggableObject draggable)
        {
            var breaker = draggable.ContainsTagType(socket.socketTag.name);

            if (throwSound != null)
            {
                // The throw sound is skipped when the object's entry for this socket's tag has its
                // own enterClip.
                if (breaker == null || (breaker != null && breaker.enterClip == null))
                    ManagerSingleton<DHSoundManager>.Instance.Play(throwSound);
            }

            foreach (var routine in scaleRoutines)
                if (routine != null) StopCoroutine(routine);
            scaleRoutines.Clear();

            StartCoroutine(DisableObject(draggable));
        }

        IEnumerator DisableObject(DHDraggableObject draggable)
        {
            yield return new WaitForEndOfFrame();

            socket.Remove(draggable);

            DHEFoodItem food = draggable.GetComponent<DHEFoodItem>();

            if (food != null)
            {
                if (food.destroyForever)
                {
                    GameObject.Destroy(food.gameObject);
                    yield break;
                }
            }

            DHDraggableObject[] subs = draggable.GetComponentsInChildren<DHDraggableObject>();

            for (int i = 0;i<subs.Length;i++)
            {
                if (subs[i] != draggable)
                    subs[i].DestroyMe();
            }

            draggable.DestroyMe();
        }

        IEnumerator ScaleDown(Transform tr)
            {
                float i = 0.0f;
            while (i < 1.0f)
            {
                // Each step lerps from the current scale with a growing factor, so the shrink
                // speeds up. i reaches 1 after about 7.1 seconds unless the routine is stopped on
                // receive first.
                i += .14f * Time.deltaTime;
                tr.localScale = Vector3.Lerp(tr.localScale, Vector3.zero, i);
                yield return null;
            }
       }
    }
}
