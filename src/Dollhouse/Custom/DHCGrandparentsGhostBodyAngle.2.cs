/*
 * Component that takes default navigation input and holds only an enabled flag, which hides
 * Behaviour.enabled.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom {
	public class DHCGrandparentsGhostBodyAngle : MonoBehaviour, IDHDefaultNavigationInput {
		public new bool enabled = true;
	}
}
