/*
 * Acts as a lipstick or hair colour tool. When it hovers over an area whose tag name matches
 * socket's, it finds the DHECharacterController above that area. It then tints either the
 * character's DHEEmotions exterior renderer or its hair renderer, sets the matching visualData
 * flag and plays sound if one is assigned.
 */
namespace Dollhouse.Extensions
{
	using UnityEngine;
	using Dollhouse.Core;
	using Dollhouse.Universal.UI;
	using Dollhouse.Extensions;

	public class DHEColor : DHInteractive 
	{

		/// <summary>
		/// Chooses which character renderer and which visualData flag the tool changes.
		/// </summary>
		public Component component;

		public enum Component { Lipstick, Hair };

		public Vector2 HitPoint;

		public Color color;

		public DHHoverTag socket;

		public AudioClip sound;

		protected override void OnPointerUp(object sender, Vector2 position) {

		}

		protected override void OnPointerDown(object sender, Vector2 postition) {

		}

		protected override void OnOverHoverEnter(object sender, DHHovering hover) {

			base.OnOverHoverEnter(sender, hover);


				if (hover.hoverTag.name == (this.socket.hoverTag.name)) {
			
					var socketPlayer = hover.GetComponentInParent<DHECharacterController> ();

					// The lips renderer is looked up for both modes because the early return below
					// needs it.
					SpriteRenderer colorChangedSpriteLips = socketPlayer.GetComponentInChildren<DHEEmotions> ().exterior;
					// If the lips already have this colour, the method returns before setting the
					// flag or playing the sound. Hair has no such check, so every matching hover
					// enter replays the sound.
					if (component == Component.Lipstick && colorChangedSpriteLips.color == color) {
						return;
					}
					switch (component) {
					case Component.Lipstick:				

						socketPlayer.visualData.isLipsColorChanged = true;
						colorChangedSpriteLips.color = color;

						if (sound != null)
							ManagerSingleton<DHSoundManager>.Instance.Play (sound);
						break;
					case Component.Hair:
						socketPlayer.visualData.isHairColorChanged = true;
							socketPlayer.visualData.hairRenderer.color = color;

							if (sound != null)
								ManagerSingleton<DHSoundManager>.Instance.Play (sound);
					break;
					}
				}



		}



		// Use this for initialization
		void Start ()
		{
	
		}
	}
}
