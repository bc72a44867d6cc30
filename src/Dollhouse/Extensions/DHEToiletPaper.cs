/*
 * A draggable toilet roll with full and empty looks. Start finds the click spawner among its
 * children, subscribes to the draggable's destroy event and applies the sprite that matches
 * isEmpty. A missing holderSprite is only logged as an error. The destroy event resets the roll to
 * full. The pointer handlers are empty, so pointer presses and releases do nothing here.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
	public class DHEToiletPaper : DHInteractive 
	{
		public Sprite fullSprite, emptySprite, holderSprite;

		/// <summary>
		/// Read by the holder to reject empty rolls, and set only through ChangeToEmpty and
		/// ChangeToFull.
		/// </summary>
		public bool isEmpty = false;
		public DHClickSpawner spawner;

		// Use this for initialization
		void Start () 
		{
			this.FillFromCildren(ref spawner);

			this.GetObject<DHDraggableObject>().OnDestroyEvent += HandleDestroy;

			if(holderSprite == null)
			{
				Debug.LogError("<color=#ff1493ff><b><size=20>Please set up your toiletpaper properly (holderSprite)!</size></b></color>");
			}

			if(isEmpty == true)
			{
				ChangeToEmpty();
			}
			else
			{
				ChangeToFull();
			}
		}

		void HandleDestroy(object sender)
		{
			isEmpty = false;
			ChangeToFull();
		}

		protected override void OnOverSocketRecieve (object sender, DHSocket socket)
		{
			base.OnOverSocketRecieve (sender, socket);
		}

		protected override void OnPointerUp (object sender, Vector2 position)
		{
			
		}

		protected override void OnPointerDown (object sender, Vector2 postition)
		{
			
		}

		protected override void OnOverSocketHold (object sender, DHSocket socket)
		{
			base.OnOverSocketHold (sender, socket);
		}

		public void ChangeToEmpty()
		{
			isEmpty = true;
			// Only the main sprite changes; the spawner and colliders are left as they are.
			this.GetObject<DHDraggableObject> ().Sprites.MainSprite.sprite = emptySprite;
		}

		public void ChangeToFull()
		{
			isEmpty = false;
			this.GetObject<DHDraggableObject> ().Sprites.MainSprite.sprite = fullSprite;
		}
	}
}
