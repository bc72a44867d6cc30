/*
 * Holds two socket positions and a chair socket reference as inspector data, with no behaviour of
 * its own.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Sound;

namespace Dollhouse.Custom.Grandparents {
	public class DHCGrandparentsMovingChair : MonoBehaviour {

		public Vector3 socketPositionState2;

		public Vector3 socketPositionState3;

		public DHSocket chair;

		public new bool enabled = true;

	
	}
}
