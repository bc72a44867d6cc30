/*
 * A socket that holds one toilet roll and hands out its pieces. Before anything is received, empty
 * rolls and non-roll objects are discarded. A full roll is hidden, the socket is closed, and the
 * roll's spawner is enabled. Each spawned piece is counted down from the spawner's available
 * count. At zero, RemoveRoll reopens the socket, detaches the spawner and gives the roll back as
 * an empty, draggable object.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
	public class DHEToiletPaperHolder : DHMonoBehaviour 
	{
		public DHClickSpawner paper_spawn;
		public int remainingPiece = -1;
		/// <summary>
		/// Pieces left on the held roll. It is 0 while the holder is empty.
		/// </summary>
		private int maxPiece;
		private DHSocket paper_socket;
		private SpriteRenderer _full;

		void Start()
		{
			paper_socket = GetComponent<DHSocket>();
			_full = GetComponentInChildren<SpriteRenderer>();

			// Starts in the empty state: socket open, roll sprite hidden, no spawner.
			RemoveRoll ();

			// Subscribing to the before-receive event lets the holder discard or take over an
			// object as it arrives.
			paper_socket.OnBeforeReceivedObject += this.HandleRecieve;

		}

		private void HandleSpawn (object sender, DHDraggableObject dho)
		{
			// Example: a roll with 3 available pieces is removed on the third spawn.
			maxPiece--;
			// Spawned pieces are made non-kinematic so physics acts on them.
			dho.Physics.Kinematic = false;
			if(maxPiece == 0)
			{
				RemoveRoll();
			}
		}

		void HandleRecieve (object sender, DHDraggableObject dho)
		{
			print ("recieve");
			DHEToiletPaper paper = dho.GetComponent<DHEToiletPaper>();
			if(paper != null)
			{
				if(paper.isEmpty == true)
				{
					paper_socket.DiscardAll();
				}
				else
				{
					AddRoll(paper);
				}
			}
			else
			{
				paper_socket.DiscardAll();
			}

		}

		void AddRoll(DHEToiletPaper roll)
		{
			if(null != _full) { _full.enabled = true; }

			_full.sprite = roll.holderSprite;

			// The roll stays in the socket but is hidden and inert. The holder's own sprite shows
			// it, and its spawner takes the clicks.
			roll.GetObject<DHDraggableObject>().Sprites.MainSprite.enabled = false;
			roll.GetObject<DHDraggableObject>().enabled = false;
			roll.SetCollider(false);
			// The socket is closed while a roll is held so no second object can be dropped in.
			paper_socket.enabled = false;
			paper_socket.SetCollider(false);

			roll.spawner.SetCollider(true);

			paper_spawn = roll.spawner;
			paper_spawn.OnDraggableSpawned += HandleSpawn;

			maxPiece = paper_spawn.AvailItemsCount;
			print("max="+maxPiece);
		}

		void RemoveRoll()
		{
			if(null != _full) { _full.enabled = false; }

			paper_socket.enabled = true;
			paper_socket.SetCollider(true);
			maxPiece = 0;

			if(paper_spawn != null)
			{
				paper_spawn.enabled = false;
				// Unsubscribing before clearing the field keeps the old spawner from counting into
				// this holder later.
				paper_spawn.OnDraggableSpawned -= this.HandleSpawn;
				paper_spawn.SetCollider(false);
				paper_spawn = null;
			}

			if(paper_socket.Count > 0)
			{
				// The held roll is handed back as an empty draggable and then removed from the
				// socket.
				DHEToiletPaper child = paper_socket.FirstChild.GetComponent<DHEToiletPaper>();
				if(child != null)
				{
					child.GetObject<DHDraggableObject>().Sprites.MainSprite.enabled = true;
					child.ChangeToEmpty();
					child.GetObject<DHDraggableObject>().enabled = true;
					child.GetObject<DHDraggableObject>().SetCollider(true);
					child.GetObject<DHDraggableObject>().Physics.Kinematic = false;
					paper_socket.Remove(paper_socket.FirstChild);
				}
			}

		}
	}
}
