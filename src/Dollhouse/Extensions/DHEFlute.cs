/*
 * Keeps a flute held by a character turned toward that character's mouth. When it is placed in a
 * socket, or starts inside one, and a DHECharacterController is among its parents, a coroutine
 * recalculates its z rotation every frame. Removal from the socket stops that coroutine by
 * stopping all coroutines on the component.
 */
using System.Collections;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEFlute : DHInteractive
    {
        [TagType(DHTagsDefinitions.TagCategory.Type.Socket)]
        public DHTagsDefinitions.SensitiveType rightHand;

        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);
			if(GetComponentInParent<DHECharacterController>() != null){
				StartCoroutine(RotateFlute(GetComponentInParent<DHECharacterController>(), socket));
			}
        }

        protected override void OnRemovedFromSocket(object sender, DHSocket socket)
        {
            base.OnRemovedFromSocket(sender, socket);
            if (GetComponentInParent<DHECharacterController>() != null)
            {
                StopAllCoroutines();
            }
        }

		IEnumerator RotateFlute(DHECharacterController dhcc, DHSocket parentSocket)
		{
			while (true)
			{
				Vector3 head = dhcc.socketData.mouth.transform.position;
				Vector3 targetDirection = new Vector3(head.x, dhcc.socketData.mouth.transform.position.y, 0) -
				                          new Vector3(parentSocket.transform.position.x, parentSocket.transform.position.y, 0);
				// Atan2 takes x before y, so the angle is measured from the up axis: a mouth
				// directly to the right of the socket gives -90 degrees once negated for z rotation.
				float angle = -Mathf.Atan2(targetDirection.x, targetDirection.y) * Mathf.Rad2Deg;
				transform.localEulerAngles = new Vector3(0, 0, angle);
				yield return null;
			}
		}

		void Start ()
		{
			if (GetComponentInParent<DHECharacterController>() != null)
			{
				StartCoroutine(RotateFlute(GetComponentInParent<DHECharacterController>(), GetComponentInParent<DHSocket>()));
			}
		}
	}
}
