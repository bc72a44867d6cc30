/*
 * Makes a draggable cassette that interacts with one particular cassette player socket. Hovering
 * over that socket shows the in-player sprite, opens the player's door and plays an open sound
 * once. Leaving the socket closes the door and restores the default sprite. Being received by a
 * socket with the matching tag starts looping music, and picking the cassette up again stops it.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Extensions
{
	public class DHECassette : DHInteractive
	{
		[Header ("Socket for the cassette")]
		public RGameObject cassettePlayer;
		public DHSocketTag sock;
		public AudioClip openCasetteSound;
		public AudioClip closeCassetteSound;
		/// <summary>
		/// cassetteOpened and cassetteClosed keep the open and close sounds from repeating on every
		/// hold or exit callback.
		/// </summary>
		bool cassetteOpened;
		bool cassetteClosed;

		public Sprite inCassettePlayer;

		Sprite defaultSprite;

		public AudioClip music;
		DHAudioController musicAc;

		protected override void OnPointerUp(object sender, Vector2 position)
		{
			// The default sprite comes back only when the cassette is released outside any socket,
			// so the in-player sprite stays while it sits in the player.
			if (GetComponentInParent<DHSocket>() == null) {
				GetComponentInChildren<SpriteRenderer>().sprite = defaultSprite;
			} 
		}

		protected override void OnOverSocketRecieve(System.Object sender, DHSocket socket)
		{
			base.OnOverSocketRecieve (sender, socket);
			if (socket.socketTag.name == sock.socketTag.name) {
				musicAc.Play();
				Debug.Log (musicAc, musicAc);
			}
		}

		protected override void OnPointerDown(object sender, Vector2 postition)
		{
			musicAc.Stop();
		}

		protected override void OnOverSocketHold(object sender, DHSocket socket)
		{
			base.OnOverSocketHold (sender, socket);
			// A socket must match both the referenced player's object ID and the tag name before
			// the cassette reacts to it.
			if(cassettePlayer.IsAssigned() 
				&& DHUtilities.GetIdentifier((Component)socket).ID == cassettePlayer.ID 
				&& socket.socketTag.name == sock.socketTag.name)
			{
				GetComponentInChildren<SpriteRenderer>().sprite = inCassettePlayer;
				socket.GetComponent<DHECassettePlayerSocket>().cassPlayerSprites.OpenDoor();
				if(!cassetteOpened) {					
					cassetteClosed = false;
					cassetteOpened = true;
					DHSoundManager.Instance.Play(openCasetteSound, 1f, 0f, false, false);
				}
			}
		}
			
		protected override void OnOverSocketExit(object sender, DHSocket socket)
		{
			if(cassettePlayer.IsAssigned() 
				&& DHUtilities.GetIdentifier((Component)socket).ID == cassettePlayer.ID 
				&& socket.socketTag.name == sock.socketTag.name)
			{
				GetComponentInChildren<SpriteRenderer>().sprite = defaultSprite;
				socket.GetComponent<DHECassettePlayerSocket>().cassPlayerSprites.CloseDoor();
				// Two exits with no hold in between alternate: the second exit is silent and
				// re-arms the close sound.
				if(!cassetteClosed) {					
					cassetteOpened = false;
					cassetteClosed = true;
					DHSoundManager.Instance.Play (closeCassetteSound, 1f, 0f, false, false);
				} else {
					cassetteClosed = false;
				}
			}
			cassetteOpened = false;
		}
			
		void Start()
		{
			defaultSprite = GetComponentInChildren<SpriteRenderer>().sprite;

			// The music controller is parented to the cassette at zero offset so the 3D sound
			// follows it. It is set to loop, so it keeps playing until OnPointerDown stops it.
			musicAc = DHSoundManager.Instance.AllocForCustomUse(music,false,false);
			musicAc.Loop = true;
			musicAc.Set3D(1f);
			musicAc.transform.SetParent(transform); 
			musicAc.transform.localPosition = Vector3.zero;
			musicAc.WorldPositionZ = DHCameraBounds.Instance.WorldPositionZ;
		}
	}
}
