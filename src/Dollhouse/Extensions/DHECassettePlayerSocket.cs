/*
 * Accepts only listed cassettes into its socket and drives the cassette player's door and speaker
 * sprites. Any other dropped object is discarded, and removing an object stops the speaker.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Extensions
{
	public class DHECassettePlayerSocket : DHMonoBehaviour 
	{
		[TargetType(typeof(Transform))]
		public RComponent cassettePlayerSprites;  
		DHSocket sock;
		public RGameObject[] cassette;
		[Header ("This will be set by default")]
		public DHEGrandparentsCassettePlayerSprites cassPlayerSprites;
		
		void Start()
		{
			sock = GetComponent<DHSocket>();
			sock.OnReceivedObject += HandleReceived;
			sock.OnRemovedObject += HandleRemoved;

			// Takes the sprite controller from the referenced Transform when it has one; otherwise
			// keeps the value set in the inspector.
			if(cassettePlayerSprites.IsAssigned() 
				&& cassettePlayerSprites.GetTarget<Transform>().GetComponent<DHEGrandparentsCassettePlayerSprites>() != null)
				cassPlayerSprites = cassettePlayerSprites.GetTarget<Transform>().GetComponent<DHEGrandparentsCassettePlayerSprites>();
		}

		void HandleReceived (object sender, DHDraggableObject obj)
		{
			if (CanBeAccepted(obj)) {
				cassPlayerSprites.CloseDoor();
				cassPlayerSprites.PlaySpeaker();
			} else {
				sock.Discard(obj);
			}
		}

		void HandleRemoved (object sender, DHDraggableObject obj)
		{
			cassPlayerSprites.StopSpeaker();
		}

		/// <summary>
		/// Matches by identifier ID against each assigned entry; unassigned entries are skipped,
		/// and an empty list rejects everything.
		/// </summary>
		bool CanBeAccepted(DHDraggableObject obj)
		{
			foreach (RGameObject r in cassette) {
				if(r.IsAssigned()) {
					if(r.ID == DHUtilities.GetIdentifier((Component)obj).ID)
						return true;
				}
			}
			return false;
		}
	}
}
