/*
 * While the sink component on this object reports that it is playing, a character in the shower
 * socket has each child under its hair renderer removed through DestroyParticle. This happens as
 * soon as the character is dropped in. It happens again every six seconds, starting two seconds
 * after Start, for whoever is first in the socket.
 */
using UnityEngine;
using UnityEngine.UI;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom
{
	public class DHCShower : DHMonoBehaviour
	{
		public DHSocket socket;
		DHEGrandparentsSinkController sink;

		void Start()
		{
			sink = GetComponent<DHEGrandparentsSinkController>();
			print(socket);
			if (socket != null) {
				socket.OnReceivedObject += HandleRecieve;

				// Without a socket, neither the receive handler nor the repeating check is set up.
				InvokeRepeating("CheckShampoo", 2f, 6f);
			}

		}

		void CheckShampoo()
		{
			// on the shower
			if (socket.Count > 0 && sink != null && sink.isPlaying) {
				DHECharacterController dhc = socket.FirstChild.GetComponent<DHECharacterController>();

				if (dhc != null && dhc.visualData.hairRenderer.transform.childCount > 0) {

					for (int i = 0; i < dhc.visualData.hairRenderer.transform.childCount; i++) {
						dhc.visualData.hairRenderer.transform.GetChild(i).GetComponent<DestroyParticle>().DestoryMe();
					}
				}
			}
		}
		void OnDestroy()
		{
			CancelInvoke("CheckShampoo");
			if (socket != null) {
				socket.OnReceivedObject -= HandleRecieve;
			}
		}

		void HandleRecieve(object sender, DHDraggableObject dho)
		{
			DHECharacterController dhc = dho.GetComponent<DHECharacterController>();
			if (sink != null && sink.isPlaying && dhc != null && dhc.visualData.hairRenderer.transform.childCount > 0) {

				for (int i = 0; i < dhc.visualData.hairRenderer.transform.childCount; i++) {

					dhc.visualData.hairRenderer.transform.GetChild(i).GetComponent<DestroyParticle>().DestoryMe();
				}
			}

		}


	}
}
