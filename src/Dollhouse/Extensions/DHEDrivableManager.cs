/*
 * Holds the named drive paths, each a list of nodes pairing a room gate with a spawn point, and
 * serves them to DHEDrivable. The first instance to start becomes the shared Instance. Its Start
 * coroutine waits for each node's references to be assigned, resolves them to the gate and spawn,
 * and only then sets isReady, which drivables wait for before asking for paths or nodes.
 */
namespace Dollhouse.Extensions {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using Core;
	
#pragma warning disable 0168
	public class DHEDrivableManager : DHMonoBehaviour {
        public static DHEDrivableManager Instance;
        /// <summary>
        /// Hex colour, without the leading #, used for every logged message.
        /// </summary>
        private string errorColor = "880000";

        #region Inspector Values
        [Serializable]
        public class DrivableManagerPath {
            public string name;
            public DrivableManagerNode[] nodes;            
        }
        [Serializable]
        public class DrivableManagerNode {
            public string name;
            [TargetType(typeof(DHRoomNavigator))]
            public RComponent rgate;
            /// <summary>
            /// Resolved from the serialized references during Start and unset until then.
            /// </summary>
            public DHRoomNavigator gate { set; get; }
            [TargetType(typeof(Transform))]
            public RComponent rspawn;
            public Transform spawn { set; get; }            
        }
        public DrivableManagerPath[] paths;
        #endregion

        #region Initialization
        [FastSerializer.IgnoreFastSerialize]
        public bool isReady;
        private IEnumerator Start() {
            // A second manager destroys its own GameObject, leaving the first as Instance.
            if (Instance == null) Instance = this;
            else if (Instance != this) Destroy(gameObject);

            if (paths == null || paths.Length == 0) Debug.Log("<color=#" + errorColor + ">Create at least one <b>Path</b> in the <b>Drivable Manager</b>.</color>");

            for (int i = 0; i < paths.Length; i++) {

                if (paths[i].nodes == null || paths[i].nodes.Length == 0) Debug.Log("<color=#" + errorColor + ">Add at least one <b>Node</b> to the '" + paths[i].name + "' <b>Path</b>.</color>");
                else {

                    // Waits one frame at a time until both references of a node are assigned, so
                    // isReady can arrive several frames late; one more frame is yielded after each
                    // path.
                    for (int j = 0; j < paths[i].nodes.Length; j++) {
                        while (!paths[i].nodes[j].rgate.IsAssigned()) yield return null;
                        while (!paths[i].nodes[j].rspawn.IsAssigned()) yield return null;
                        paths[i].nodes[j].gate = paths[i].nodes[j].rgate.GetTarget<DHRoomNavigator>();
                        paths[i].nodes[j].spawn = paths[i].nodes[j].rspawn.GetTarget<Transform>();
                        if (paths[i].nodes[j].spawn == null) Debug.Log("<color=#" + errorColor + ">Be sure to add a <b>Spawn</b>(Transform) to the '" + paths[i].name + "' <b>Drivable System</b>'s node #<b>" + j + "</b></color>");
                    }
                    yield return null;
                }
            }
            isReady = true;
        }
        #endregion

        #region Getters
        /// <summary>
        /// Linear search that returns the first path with this name. An unknown key logs a message
        /// and returns null, which DHEDrivable then stores as its path.
        /// </summary>
        public DrivableManagerPath GetPath(string key) {

            for (int i = 0; i < paths.Length; i++) if (paths[i].name == key) return paths[i];
            Debug.Log("<color=#" + errorColor + ">Requested <b>Drivable Path</b>: " + key + " not existing.</color>");
            return null;
        }

        /// <summary>
        /// Searches every path with this name and returns the node whose resolved gate is this
        /// navigator, compared by reference; returns null without logging when none matches.
        /// </summary>
        public DrivableManagerNode GetNode(string key, DHRoomNavigator nav) {

            for (int i = 0; i < paths.Length; i++) {
                if (paths[i].name == key) {
                    for (int i2 = 0; i2 < paths[i].nodes.Length; i2++) {
                        if (paths[i].nodes[i2].gate == nav) return paths[i].nodes[i2];
                    }
                }
            }
			return null;
        }
        #endregion

		/// <summary>
		/// Logs a message in the manager's error colour; DHEDrivable uses it for setup warnings.
		/// </summary>
		public void Error(string s) {
			Debug.Log("<color=#" + errorColor + ">" + s + "</color>");
		}

		private void Print() {
			print(string.Empty);
		}
	}
}
