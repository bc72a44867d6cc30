/*
 * At Start, sets the animator's hit bool and clears this class's enabled field when the room
 * energy level is 17 or higher.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom.Grandparents {
	public class DHCGrandparentsVentilator : MonoBehaviour {
		private GrandparentsSceneState sceneState;

		public new bool enabled = true;

		public Animator am;

		void Start() {
			sceneState = DHSceneManager.sceneState as GrandparentsSceneState;
			// Below 17, nothing changes.
			if(sceneState.roomEnergyLevel >= 17) {
				am.SetBool("hit", true); 
		    	this.enabled = false;
			}
		}
	}
}
