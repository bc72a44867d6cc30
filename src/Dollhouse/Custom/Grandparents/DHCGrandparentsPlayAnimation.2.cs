/*
 * Data-only component holding an enabled flag and a canBePlayed flag.
 */
using UnityEngine;
using Dollhouse.Sound;
using Dollhouse.Core;

namespace Dollhouse.Custom.Grandparents {
	public class DHCGrandparentsPlayAnimation : MonoBehaviour {
		public new bool enabled = true;
		public bool canBePlayed;
	}
}
