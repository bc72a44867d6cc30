/*
 * Toggles the active state of a list of socket objects a set time after each click. The collider
 * found on this object or its children is off during the wait and is re-enabled after the toggle.
 * Each click takes the next delay from onClickSetDelays in turn, and disableOnStart runs one
 * toggle with zero delay at start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom
{

    public class DHCHomeOnClickSockets : DHMonoBehaviour
    {


        public List<GameObject> sockets;
        public List<float> onClickSetDelays;
        public bool disableOnStart;
        private DHClickableObject clickable;
        private BoxCollider2D boxCollider;
        /// <summary>
        /// Starts at -1 so the first click pre-increments to delay index 0.
        /// </summary>
        private int clicksCount = -1;

        IEnumerator Start()
        {
            if (disableOnStart)
            {
                StartCoroutine(SetSockets(0));
            }
            boxCollider = GetComponentInChildren<BoxCollider2D>();
            clickable = GetComponent<DHClickableObject>();
            clickable.OnPointerDown += HandlePointerDown;
            yield return null;
        }


        private void HandlePointerDown(object sender, Vector2 position)
        {
            // With two delays, clicks use index 0, 1, 0, 1 and so on.
            if (++clicksCount >= onClickSetDelays.Count)
            {
                clicksCount = 0;
            }
            boxCollider.enabled = false;
            StartCoroutine(SetSockets(onClickSetDelays[clicksCount]));
        }

        IEnumerator SetSockets(float delay)
        {
            yield return new WaitForSeconds(delay);
            foreach (GameObject item in sockets)
            {
                item.SetActive(!item.activeSelf);
            }
            boxCollider.enabled = true;
        }

        void OnDestroy()
        {
            clickable.OnPointerDown -= HandlePointerDown;
        }
    }
}
