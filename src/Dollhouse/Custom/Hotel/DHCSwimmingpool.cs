/*
 * For each object the pool socket receives, plays a splash sound. If a splash prefab is set,
 * spawns it at the object's horizontal centre on the water surface, one sorting order above the
 * object on the interactive layer.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom.Hotel
{
	public class DHCSwimmingpool : DHMonoBehaviour
	{
		public AudioClip splashSound;
		public GameObject splashParticle;
		public SpriteRenderer waterSprite;
		DHSocket socket;
		float cut = 0f;

		void Start()
		{
			socket = null;
			Fill<DHSocket>(ref socket);

			socket.OnReceivedObject += HandleAdd;

			BoxCollider2D box = (BoxCollider2D)socket.Collider;
			// The surface height is the top edge of the water sprite's world bounds, read once at
			// start.
			cut = waterSprite.bounds.max.y;
		}
		void OnDestroy()
		{
			if (socket != null) {
				socket.OnReceivedObject -= HandleAdd;
			}
		}

		void HandleAdd(object sender, DHDraggableObject dho)
		{
			ManagerSingleton<DHSoundManager>.Instance.Play(splashSound);

			Rectangle rect = DHUtilities.CalculateBoundsFromRenderers(dho.gameObject);

			if (splashParticle != null) {


				GameObject go = Instantiate(splashParticle);
				go.transform.position = new Vector3(rect.center.x, cut, -1000f);

				Renderer[] renderers = go.GetComponentsInChildren<Renderer>();

				for (int i = 0; i < renderers.Length; i++) {
					renderers[i].sortingOrder = dho.SortingOrder + 1;
					renderers[i].sortingLayerName = SpriteLayer.S_INTERACTIVE.ToString();
				}
			}
		}
	}
}
