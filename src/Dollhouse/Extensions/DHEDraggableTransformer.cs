/*
 * Moves, rotates and rescales a draggable object while it sits in a socket, using modules set up
 * in the inspector, and undoes this when the object is removed. On start it subscribes to three
 * events of the sibling DHDraggableObject. When the object arrives in a socket, it snapshots the
 * current transform values, picks the first module matching the socket and its character, and
 * applies that module. When the object is removed, it writes the snapshot back. While seated, it
 * also re-picks a module whenever the character's state changes, and it can tell the draggable to
 * ignore sockets whose matching module is flagged.
 */
namespace Dollhouse.Extensions {
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using Core;
	
	public class DHEDraggableTransformer : DHMonoBehaviour {

        #region Inspector values
        [Serializable]
        public class DT_TransformModule {
            public bool checkCharacterBodyType;
            public CharacterBodyType bodyType;
            public bool checkCharacterGender;
            public CharacterGender characterGender;
            public bool checkCharacterState;
            public CharState characterState;
            public DHTagsDefinitions.SensitiveType socketTag;
            public Vector2 position;
            public float rotation;
            public float scale = 1;
            public DHSocketTag.FlipDirection flip;
            public bool ignoreThisSocket;
        }
        #endregion

        #region Private refs
        private DHDraggableObject draggable;
        #endregion

        #region Public refs
        /// <summary>
        /// When true, values are written to the draggable itself. Otherwise they go to its Sprites
        /// part, and the draggable's own values stay as they are.
        /// </summary>
        public bool applyAsOverride;
        public DT_TransformModule[] transformators;
        #endregion

        #region Hiden refs
        /// <summary>
        /// Snapshot taken by SetOriginals: in each pair the first field holds the draggable's own
        /// value and the second its Sprites value.
        /// </summary>
        [HideInInspector]
        public Vector2 oPosition, oPosition2;
        [HideInInspector]
        private float oRotation, oRotation2;
        [HideInInspector]
        private float oScale = 1, oScale2 = 1;
        private DHSocket socket;
        #endregion

        #region Initialization
        private void Start() {
			// Fill is given draggable by ref; if it is still null afterwards, no events are hooked
			// and the component does nothing.
			Fill (ref draggable);

            if (draggable == null) {
                Debug.Log("<color=red><b>A DHDraggableTransformer needs a DHDraggableObject on " + name + "</b></color>");
                return;
            }

            draggable.OnOverSocketRecieve += OnReceived;
            draggable.OnRemovedFromSocket += OnRemoved;
            draggable.socketIgnoreInterogations += IgnoreInterogation;
        }

        private void OnDestroy() {
            if (draggable == null) return;
            draggable.OnOverSocketRecieve -= OnReceived;
            draggable.OnRemovedFromSocket -= OnRemoved;
            draggable.socketIgnoreInterogations -= IgnoreInterogation;
        }
        #endregion

        #region Social
        /// <summary>
        /// Answers the draggable's per-socket query. It returns true only when a module matches
        /// this socket and has ignoreThisSocket set; with no match the socket is not ignored.
        /// </summary>
        private bool IgnoreInterogation(DHSocket socket) {
            var m = CheckBeforeTransform(socket);
            if (m == null) return false;
            if (m.ignoreThisSocket) return true;
            return false;
        }

        private void OnReceived(object sender, DHSocket socket) {
            // The snapshot must come before ChangeTransform, or it would capture the module's
            // values and removal could not bring back the state from before the socket.
            SetOriginals();
            ChangeTransform(CheckBeforeTransform(socket), true);
            var characterController = socket.GetComponentInParent<DHECharacterController>();
            // Subscribed here and removed in OnRemoved, so state changes re-pick a module only
            // while the object is seated on that character.
            if (characterController) characterController.OnStateChanged += CharacterStateChanged;          
        }

        private void OnRemoved(object sender, DHSocket socket) {
            // Restoring goes through the same lookup, so the snapshot is written back only when
            // some module matches the socket being left.
            ChangeTransform(CheckBeforeTransform(socket), false);           
            var characterController = socket.GetComponentInParent<DHECharacterController>();
            if (characterController) characterController.OnStateChanged -= CharacterStateChanged;
        }

        private void CharacterStateChanged(CharState state) {
            // The socket is searched from this object upward rather than passed in; if the object
            // is no longer under a socket, nothing changes.
            var socket = GetComponentInParent<DHSocket>();
            if(socket) ChangeTransform(CheckBeforeTransform(socket), true);            
        }
        #endregion

        #region Transform harder
        private void ChangeTransform(DT_TransformModule transformer, bool apply) {

            if (transformer == null) return;

            if (apply) {			
				if (applyAsOverride) {					
					draggable.LocalPosition = transformer.position;
					draggable.LocalRotation = transformer.rotation;
					draggable.Scale = Vector2.one * transformer.scale;
				}
				else {
					draggable.Sprites.LocalPosition = transformer.position;
					draggable.Sprites.LocalRotation = transformer.rotation;
					draggable.Sprites.Scale = Vector2.one * transformer.scale;
					// Moving the sprites changes what is drawn, so the drag collider is refreshed
					// to follow it.
					draggable.Physics.UpdateDragCollider(true, true);
				}
            }
            else {
				// Both the draggable's values and its Sprites' values are restored whatever
				// applyAsOverride is, since the snapshot holds both.
				draggable.LocalPosition = oPosition;
				draggable.LocalRotation = oRotation;
				draggable.Scale = Vector2.one * oScale;
				draggable.Sprites.LocalPosition = oPosition2;
				draggable.Sprites.LocalRotation = oRotation2;
				draggable.Sprites.Scale = Vector2.one * oScale2;
				draggable.Physics.UpdateDragCollider(true, true);
			}
        }

        /// <summary>
        /// Returns the first module, in array order, whose socket tag equals the socket's and whose
        /// enabled checks all pass, or null if none does. A module with any check enabled is
        /// skipped when no character controller is found, and the controller is looked up once and
        /// reused. Example: modules [tag T, gender check F] then [tag T, no checks]; on a tag-T
        /// socket of a character whose gender is not F, the first fails its test and the second is
        /// returned.
        /// </summary>
        private DT_TransformModule CheckBeforeTransform(DHSocket socket) {
			if (transformators.Length == 0) {
				Debug.Log("<color=red><b>DHEDraggableTrabsform needs at least one transformator set up on " + name + "</b></color>");
				return null;
			}

			if (socket == null) return null;
			
			DHECharacterController characterC = null;

			for (int i = 0; i < transformators.Length; i++) {
				if (socket.socketTag == transformators[i].socketTag) {
					if (transformators[i].checkCharacterBodyType) {
						if (characterC == null) characterC = socket.GetComponentInParent<DHECharacterController>();
						if (characterC == null) continue;
						if (characterC.bodyType != transformators[i].bodyType) continue;
					}
					if (transformators[i].checkCharacterGender) {
						if (characterC == null) characterC = socket.GetComponentInParent<DHECharacterController>();
						if (characterC == null) continue;
						if (characterC.gender != transformators[i].characterGender) continue;
					}
					if (transformators[i].checkCharacterState) {
						if (characterC == null) characterC = socket.GetComponentInParent<DHECharacterController>();
						if (characterC == null) continue;
						if (characterC.charState != transformators[i].characterState) continue;
					}
					return transformators[i];

				}
			}
			return null;
		}
		#endregion        
        #region Originals
        private void SetOriginals() {
            /// =========================================================
            /// === Aici luam valorile originale, pt a le restaura apoi
            /// =========================================================
			oPosition = draggable.LocalPosition;
			oRotation = draggable.LocalRotation;
			// Only the x scale is kept, so the restore writes a uniform scale built from it.
			oScale = draggable.Scale.x;
			oPosition2 = draggable.Sprites.LocalPosition;
			oRotation2 = draggable.Sprites.LocalRotation;
			oScale2 = draggable.Sprites.Scale.x;
		}
		#endregion
	}
}
