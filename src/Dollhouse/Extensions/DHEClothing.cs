/*
 * Manages a draggable garment that lies folded until it is dropped on an outfit socket, then shows
 * the standing or sitting sprite set that matches the wearer's body type and gender. Dragging over
 * a socket builds a faded preview clone on the target and hides the renderers of whatever is
 * already there; leaving or releasing destroys the clone and restores those renderers. Placing the
 * item on a character subscribes it to the character's state changes, and removing it unsubscribes
 * and folds it again. All visual changes go through ChangeState, which swaps objects, starts a
 * scale coroutine and then raises the events.
 */
using UnityEngine;
using System.Collections.Generic;
using FastSerializer;
using Dollhouse.Core;


namespace Dollhouse.Extensions
{
	public class DHEClothing : DHEClothItem
	{

		/// <summary>
		/// Pairs one body type and gender with the sprite set to show for it; several entries built
		/// in Awake share the same StateObjects instance.
		/// </summary>
		[System.Serializable]
		public class ClothCompatibility
		{
			public CharacterBodyType characterType;
			public CharacterGender characterGender;
			public StateObjects stateObjects;

			public ClothCompatibility( CharacterBodyType bodyType, CharacterGender gender, StateObjects states )
			{
				characterType = bodyType;
				characterGender = gender;
				stateObjects = states;
			}

			/// <summary>
			/// A null character counts as compatible, so an outfit socket with no character
			/// controller above it, such as a mannequin, is never rejected by OverBadCharacter.
			/// </summary>
			public bool IsCompatibleWithCharacter( DHECharacterController character )
			{
				if( character == null )
					return true;

				if( characterType == character.bodyType && characterGender == character.gender )
					return true;

				return false;
			}
		}

		[System.Serializable]
		public class StateObjects
		{
			public GameObject standing;
			public GameObject sitting;
			public StateObjects( GameObject standingGO, GameObject sittingGO )
			{
				standing = standingGO;
				sitting = sittingGO;
			}
			
			public StateObjects() { }

			/// <summary>
			/// Activates only the object equal to the argument and deactivates the other; passing
			/// null matches neither, so every non-null object is turned off.
			/// </summary>
			private void Enable( GameObject enabled )
			{
				if( standing != null )
				{
					standing.SetActive( standing == enabled );
				}

				if( sitting != null )
				{
					sitting.SetActive( sitting == enabled );
				}
			}

			/// <summary>
			/// When standing is null nothing is toggled, so whichever object was active before
			/// stays active.
			/// </summary>
			public void ToStand()
			{
				if( standing != null )
				{
                    Enable( standing );
				}

			}

			public void ToSit()
			{
				if( sitting != null )
				{
					Enable( sitting );
				}
			}

			public void HideAll()
			{
				Enable( null );
			}
		}

        /// <summary>
        /// Folded is 4, and ChangeState treats Standing and any value other than Sitting or Folded
        /// alike through its default branch.
        /// </summary>
        public enum ClothStateType
        {
            Standing = 0,
            Sitting = 1,
            Folded = 4
        }

		public delegate void StateChange( ClothStateType state );
		/// <summary>
		/// Raised after the visuals and the per-state event, and only on a real change unless
		/// ChangeState is forced.
		/// </summary>
		public event StateChange onChangedState;

		public event DHMonoBehaviour.Delegate onSit;
		public event DHMonoBehaviour.Delegate onStand;
		public event DHMonoBehaviour.Delegate onSleep;
		public event DHMonoBehaviour.Delegate onFolded;
        public event DHMonoBehaviour.Delegate onHanged;

		[Header( "Options" )]
		public bool babySize = false;

		[Header( "Sprite Sets" )]
		public StateObjects adultSet;
		public StateObjects childSet;
        public StateObjects babySet;
		public GameObject folded;

		[HideInInspector]
		[IgnoreFastSerialize]
		public List<ClothCompatibility> charCompatible;

		[Header( "Sorting" )]
		public bool forceGlovesBack = false;
		public bool forceShoesBack = false;

		private ClothStateType clothState;
		private StateObjects currentStateObjects = null;

		/// <summary>
		/// Lazily falls back to the first compatibility entry, which Awake makes the adult set,
		/// whenever no set has been chosen or UpdateStateObjects stored null.
		/// </summary>
		public StateObjects CurrentStateObjects
		{
			get
			{
				if( currentStateObjects == null && charCompatible.Count > 0 )
				{
                    currentStateObjects = charCompatible[0].stateObjects;
				}

				return currentStateObjects;
			}
		}

		public ClothStateType ClothState { get { return clothState; } }
		public DHECharacterController CurrentCharacter { get { return currentCharacter; } }
		public DHECharacterMannequin CurrentMannequin { get { return currentMannequin; } }

        /// <summary>
        /// Builds the compatibility table before ChangeState(Folded), since ChangeToFolded walks
        /// that table. The default clothState is Standing, so the Folded change is not skipped by
        /// the equality check.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
			this.charCompatible = new List<ClothCompatibility>();
			this.charCompatible.Add( new ClothCompatibility( CharacterBodyType.Adult, CharacterGender.Male, this.adultSet ) );
			this.charCompatible.Add( new ClothCompatibility( CharacterBodyType.Adult, CharacterGender.Female, this.adultSet ) );
			this.charCompatible.Add( new ClothCompatibility( CharacterBodyType.Teenager, CharacterGender.Male, this.adultSet ) );
			this.charCompatible.Add( new ClothCompatibility( CharacterBodyType.Teenager, CharacterGender.Female, this.adultSet ) );

            this.charCompatible.Add( new ClothCompatibility( CharacterBodyType.Child, CharacterGender.Male, this.childSet ) );
            this.charCompatible.Add( new ClothCompatibility( CharacterBodyType.Child, CharacterGender.Female, this.childSet ) );

            this.charCompatible.Add( new ClothCompatibility( CharacterBodyType.Baby, CharacterGender.Male, this.babySet ) );
            this.charCompatible.Add( new ClothCompatibility( CharacterBodyType.Baby, CharacterGender.Female, this.babySet ) );

            this.FillInteractiveObject( ref this.draggableObject );

            this.type = ClothType.CLOTH;
			ChangeState( ClothStateType.Folded );

            DraggableObject.Physics.UpdateDragCollider(true, true);
			DraggableObject.Physics.UpdateSupportCollider();

			if( clothState == ClothStateType.Folded )
			{
				BoxCollider2D collider = (BoxCollider2D)DraggableObject.Physics.DraggableCollider;
				// Widens the folded drag collider by 10% and doubles its height, so a 1 x 0.5 box
				// becomes 1.1 x 1.0, making the small folded sprite easier to grab.
				collider.size = new Vector2( collider.size.x * 1.1f, collider.size.y * 2.0f );
			}

			DraggableObject.socketIgnoreInterogations += ShouldIgnoreSocket;
			this.GetObject<DHDraggableObject>().socketIgnoreInterogations += OverBadCharacter;
        }

		/// <summary>
		/// Asks to ignore an outfit socket only when a character controller sits above it and no
		/// table entry matches its body type and gender; every other socket returns false here.
		/// </summary>
		private bool OverBadCharacter( DHSocket socket )
		{
			if( socket.socketTag.IsEqual( DHTagsDefinitions.DefaultSocketTags.CharOutfit ) == true )
			{
				DHECharacterController character = socket.GetComponentInParent<DHECharacterController>();

				for( int i = 0; i < this.charCompatible.Count; ++i )
				{
					if( this.charCompatible[i].IsCompatibleWithCharacter( character ) == true )
							return false;
					}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Reapplies the scale when re-enabled, taking it from the current character, or else from
		/// a mannequin somewhere up the hierarchy.
		/// </summary>
		private void OnEnable()
		{
			if( currentCharacter )
			{
				SetScale( GetScale( CurrentCharacter ) );
			}
			else
			{
				DHECharacterMannequin cm = GetComponentInParent<DHECharacterMannequin>();
				if( cm )
				{
					SetScale( GetScale( cm ) );
				}
			}
		}

        /// <summary>
        /// Unsubscribes the same handlers Awake added, so a destroyed item is no longer queried for
        /// socket ignoring.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if( currentCharacter != null )
            {
                currentCharacter.OnStateChanged -= CharacterStateChanged;
            }

            this.GetObject<DHDraggableObject>().socketIgnoreInterogations -= OverBadCharacter;

			DraggableObject.socketIgnoreInterogations -= ShouldIgnoreSocket;
		}

		public void HideAll()
		{
            CurrentStateObjects.HideAll();
			folded.SetActive( false );
		}

		/// <summary>
		/// Picking the item up detaches it from any character first, so later character state
		/// changes no longer reach CharacterStateChanged.
		/// </summary>
		protected override void OnPointerDown( object sender, Vector2 position )
		{
			if( currentCharacter != null )
			{
				currentCharacter.OnStateChanged -= CharacterStateChanged;
			}
			currentCharacter = null;

			ChangeState( ClothStateType.Folded );
			GetObject<DHDraggableObject>().Physics.UpdateDragCollider(true, true);

			BoxCollider2D collider = (BoxCollider2D)DraggableObject.Physics.DraggableCollider;
			collider.size = new Vector2( collider.size.x * 1.1f, collider.size.y * 2.0f );

			ChangeState( ClothStateType.Folded );

			DHDraggableObject draggable = GetObject<DHDraggableObject>();
            // Renderer bounds of the folded look, used to place the pointer at the garment's
            // bottom edge: with WorldPositionY 2.0 and a bounds bottom at 1.4 the vertical offset
            // is 0.6.
            Rectangle clothBounds = DHUtilities.CalculateBoundsFromRenderers(draggable.gameObject);

			// offset to the bottom of the cloth
			GetObject<DHDraggableObject>().PointerOffset = new Vector2( GetObject<DHDraggableObject>().PointerOffset.x, Mathf.Abs( this.WorldPositionY - clothBounds.Bottom.y ) );
		}

		/// <summary>
		/// Folds the item unless it ended in an outfit socket, then tears down any preview and
		/// restores the hidden renderers, so nothing from the hover survives the drop.
		/// </summary>
		protected override void OnPointerUp( object sender, Vector2 position )
		{
			if( DraggableObject.DoNotHaveASocketParent() || DraggableObject.CurrentSocketParent.socketTag.IsEqual( DHTagsDefinitions.DefaultSocketTags.CharOutfit ) == false )
			{
				ChangeState( ClothStateType.Folded );
			}

			if( temporaryCloth != null )
			{
				Destroy( temporaryCloth.gameObject );
			}

			ActivateOriginalRenderers();

			DraggableObject.Physics.UpdateDragCollider(true, true);
            DraggableObject.Physics.UpdateSupportCollider();
        }

		/// <summary>
		/// Builds the hover preview: picks the right sprite set, re-sorts shoes and gloves with
		/// this item, fades the dragged item and spawns a clone on the socket or its hover target.
		/// </summary>
		protected override void OnOverSocketEnter( object sender, DHSocket socket )
		{
			if( socket.socketTag.IsEqual( DHTagsDefinitions.DefaultSocketTags.CharOutfit ) == true )
			{
				DHECharacterController cc = socket.GetComponentInParent<DHECharacterController>();
				DHECharacterMannequin cm = socket.GetComponentInParent<DHECharacterMannequin>();

				if( cc )
				{
					UpdateStateObjects( cc.bodyType, cc.gender, false );
                    cc.socketData.SortShoesAndGloves( this, null, null, null );
				}

				if( cm )
				{
					// Mannequins match on body type alone, so the gender passed here is ignored.
					UpdateStateObjects( cm.bodyType, CharacterGender.Male, true );
                    cm.socketData.SortShoesAndGloves( this, null, null, null );
				}

				StartFadeOut();

				Transform objParent = socket.transform;

				ISensitive.HoveringData hwhData = socket.GetHoverData( draggableObject );
				if( hwhData != null && hwhData.activeTarget != null )
				{
					objParent = hwhData.activeTarget;
				}

				// Instantiate runs the clone's Awake, so it starts folded with its own table
				// before ChangeToCharacter gives it the wearer's look and scale.
				temporaryCloth = Instantiate<GameObject>( base.gameObject, objParent.position, Quaternion.identity, objParent ).GetComponent<DHEClothing>();

				// The preview clone gets no colliders, so it cannot be grabbed or take part in
				// socket hits while the drag continues.
				temporaryCloth.GetObject<DHDraggableObject>().Physics.DraggableCollider.enabled = false;
				temporaryCloth.GetObject<DHDraggableObject>().Physics.SupportCollider.enabled = false;

				if( cc != null )
				{
					((DHEClothing)temporaryCloth).ChangeToCharacter( cc, true );
				}

				if( cm != null )
				{
					((DHEClothing)temporaryCloth).ChangeToCharacter( cm );
				}

				((DHEClothing)temporaryCloth).StartFadeIn();

				// Hides the renderers of the first item already in the socket and keeps them in
				// originalRenderers so ActivateOriginalRenderers can turn them back on later.
				if( socket.DraggablesList.Count > 0 )
				{
					originalRenderers = socket.DraggablesList[0].GetComponentsInChildren<SpriteRenderer>( true );
					if( originalRenderers != null )
					{
						foreach( SpriteRenderer item in originalRenderers )
						{
							item.enabled = false;
						}
					}
				}

                temporaryCloth.DraggableObject.UpdateSorting( socket.SortingOrder, socket.SortingLayerID );
				temporaryCloth.LocalPositionZ = 0;
			}
		}

		/// <summary>
		/// Acts only when a preview exists: restores the hidden outfit, fades the dragged item back
		/// in, destroys the clone and re-sorts shoes and gloves without this item.
		/// </summary>
		protected override void OnOverSocketExit( object sender, DHSocket socket )
		{
			if( temporaryCloth != null )
			{
                ActivateOriginalRenderers();

				StartFadeIn();
				Destroy( temporaryCloth.gameObject );

				DHECharacterController cc = socket.GetComponentInParent<DHECharacterController>();
                if( cc )
                {
                    cc.socketData.SortShoesAndGloves( null, null, null, null );
                }
                else
                {
                    DHECharacterMannequin cm = socket.GetComponentInParent<DHECharacterMannequin>();
                    if( cm )
                    {
                        cm.socketData.SortShoesAndGloves( null, null, null, null );
                    }
                }
			}
		}

		/// <summary>
		/// Clearing the array after re-enabling keeps a second call from touching renderers that
		/// now belong to a worn item again.
		/// </summary>
		private void ActivateOriginalRenderers()
		{
			if( originalRenderers != null )
			{
				foreach( SpriteRenderer item in originalRenderers )
				{
					item.enabled = true;
				}

				originalRenderers = null;
			}
		}

		protected override void OnPointerHold( object sender, Vector2 position ) { }

		/// <summary>
		/// Runs the same placement logic as a drop, so code can dress a character or mannequin
		/// without a drag.
		/// </summary>
		public void AddToSocket( object sender, DHSocket socket )
		{
			OnOverSocketRecieve( sender, socket );
		}

		/// <summary>
		/// StopAllCoroutines ends running fades and scale updates before the item is dressed, and
		/// the colors are reset to opaque white because a fade may have stopped midway.
		/// </summary>
		protected override void OnOverSocketRecieve( object sender, DHSocket socket )
		{
			if( socket.socketTag.IsEqual( DHTagsDefinitions.DefaultSocketTags.CharOutfit ) == true )
			{
				DHECharacterController character = socket.GetComponentInParent<DHECharacterController>();
				DHECharacterMannequin mannequin = socket.GetComponentInParent<DHECharacterMannequin>();

				StopAllCoroutines();

				ActivateOriginalRenderers();

				SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>( true );
				foreach( SpriteRenderer spriteRenderer in renderers ) { spriteRenderer.color = Color.white; }

				LocalPositionZ = 0;
				if( character )
				{
					// Subscribing here lets the garment follow the character when it sits or
					// stands; OnPointerDown and OnRemovedFromSocket remove this handler.
					currentCharacter = character;
					currentCharacter.OnStateChanged += CharacterStateChanged;

					// Colliders stay off while worn and are re-enabled in OnRemovedFromSocket.
					DraggableObject.Physics.DraggableCollider.enabled = false;
					DraggableObject.Physics.SupportCollider.enabled = false;

					ChangeToCharacter( currentCharacter );
					character.socketData.SortShoesAndGloves( null, null, null, null );
				}

				if( mannequin )
				{
					// A mannequin is not tracked as currentCharacter, so no state subscription is
					// made and the item keeps the mannequin's outfitState.
					ChangeToCharacter( mannequin );
					DraggableObject.Physics.UpdateDragCollider( false, true );
					currentCharacter = null;

					mannequin.socketData.SortShoesAndGloves( null, null, null, null );
				}
			}
			else
			{
				currentCharacter = null;
			}
		}

		protected override void OnRemovedFromSocket( object sender, DHSocket socket )
		{
			if( currentCharacter != null )
			{
				currentCharacter.OnStateChanged -= CharacterStateChanged;

				DraggableObject.Physics.DraggableCollider.enabled = true;
				DraggableObject.Physics.SupportCollider.enabled = true;
				// Passes the bottom of the character's support collider and the character's
				// draggable before the reference is cleared.
				DraggableObject.IngoreTo( currentCharacter.DraggableObject.Physics.SupportCollider.bounds.min.y, currentCharacter.GetObject<DHDraggableObject>() );

				currentCharacter = null;
			}

			ChangeState( ClothStateType.Folded );
			GetObject<DHDraggableObject>().Physics.UpdateDragCollider(true, true);
            GetObject<DHDraggableObject>().Physics.UpdateSupportCollider();
        }

		/// <summary>
		/// The state argument is not used; ChangeToCharacter reads charState from currentCharacter
		/// and does not rescale.
		/// </summary>
		private void CharacterStateChanged( CharState state )
		{
			this.ChangeToCharacter( currentCharacter );
		}

		/// <summary>
		/// Takes the first entry whose type matches and whose gender matches unless ignoreGender is
		/// set. When none matches, null is stored, and the CurrentStateObjects getter then falls
		/// back to the first entry on its next read. The old set is hidden before the swap so two
		/// sets are never shown together.
		/// </summary>
		private void UpdateStateObjects( CharacterBodyType type, CharacterGender gender, bool ignoreGender )
		{
			StateObjects newCtrl = null;
            
			for( int i = 0; i < this.charCompatible.Count; ++i )
			{
				if( this.charCompatible[i].characterGender == gender || ignoreGender )
				{
					if( this.charCompatible[i].characterType == type )
					{
						newCtrl = charCompatible[i].stateObjects;
						break;
					}
				}
			}

			if( CurrentStateObjects != newCtrl )
			{
				if( CurrentStateObjects != null )
				{
					CurrentStateObjects.HideAll();
				}

				currentStateObjects = newCtrl;
			}
		}

		private void ChangeToCharacter( DHECharacterMannequin mannequin )
		{
			this.UpdateStateObjects( mannequin.bodyType, CharacterGender.Male, true );

			// Forced so the newly chosen set is switched on even when the cloth state is
			// unchanged.
			ChangeState( mannequin.outfitState, true );

			this.SetScale( GetScale( mannequin ) );
		}

		public void ChangeToCharacter( DHECharacterController character, bool resize = false )
		{
			UpdateStateObjects( character.bodyType, character.gender, false );

			// Standing and Sitting map directly; any other character state shows the folded look.
			switch( character.charState )
			{
				case CharState.Standing:
					{
						this.ChangeState( ClothStateType.Standing );
						break;
					}
				case CharState.Sitting:
					{
						this.ChangeState( ClothStateType.Sitting );
					}
					break;
				default:
					{
						this.ChangeState( ClothStateType.Folded );
						break;
					}
			}

			if( resize )
			{
				this.SetScale( GetScale( character ) );
			}
		}

		/// <summary>
		/// Hides every set in the table, not just the current one, and resets the sprite scale to
		/// 1, so no worn look or wearer scale carries over into the folded item.
		/// </summary>
		public void ChangeToFolded()
		{
			GetObject<DHDraggableObject>().Sprites.Scale = new Vector3( 1, 1, 1 );

			foreach( ClothCompatibility cc in charCompatible )
			{
				cc.stateObjects.HideAll();
			}
			folded.SetActive( true );
		}

		/// <summary>
		/// Returns early when the state is unchanged unless forced. Standing and Sitting hide the
		/// folded object and rescale from currentCharacter, or to 1 when there is none.
		/// </summary>
		public void ChangeState( ClothStateType new_state, bool forceUpdate = false )
		{
			if( !forceUpdate && clothState == new_state )
				return;

			clothState = new_state;
			switch( clothState )
			{
				case ClothStateType.Folded:
					{
						ChangeToFolded();
						Folded();
						break;
					}
				case ClothStateType.Sitting:
					{
						Sitting();
						if( CurrentStateObjects != null )
						{
							CurrentStateObjects.ToSit();
						}

						if( folded != null )
						{
							folded.SetActive( false );
						}

						SetScale( GetScale() );
						break;
					}
				default:
					{
						Standing();
						if( CurrentStateObjects != null )
						{
							CurrentStateObjects.ToStand();
						}

						if( folded != null )
						{
							folded.SetActive( false );
						}

						SetScale( GetScale() );
						break;
					}
			}

			if( onChangedState != null )
			{
				onChangedState( clothState );
			}
		}

		/// <summary>
		/// Reapplies the scale to the sprites every frame for 15 frames while keeping the root
		/// transform at 1, so the wearer scale lives only on the sprites.
		/// </summary>
		private System.Collections.IEnumerator UpdateScale( Vector3 scale )
		{
			for( int i = 0; i < 15; ++i )
            {
				this.transform.localScale = Vector3.one;
				this.GetObject<DHDraggableObject>().Sprites.Scale = scale;
				yield return null;
			}
		}

		private void SetScale( Vector2 scale )
		{
			this.StartCoroutine( this.UpdateScale( scale ) );
		}

		private void Sitting()
		{
			if( onSit != null )
				onSit( this );
		}

		private void Standing()
		{
			if( onStand != null )
				onStand( this );
		}

		private void Sleeping()
		{
			if( onSleep != null )
				onSleep( this );
		}

		private void Hanged()
		{
			if( onHanged != null )
				onHanged( this );
		}

		private void Folded()
		{
			if( onFolded != null )
				onFolded( this );
		}

		/// <summary>
		/// Lowers alpha from 1 at 2 per second until it is no longer above 0.4, about 0.3 seconds.
		/// It stops early once DHUtilities.HasParent reports true.
		/// </summary>
		private System.Collections.IEnumerator YFadeOut()
		{
			SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>( true );
			float a = 1.0f;
			while( a > 0.4f )
			{
				if( DHUtilities.HasParent( this ) )
					yield break;

				a -= 2 * Time.deltaTime;

				if( renderers != null )
				{
					foreach( SpriteRenderer children in renderers ) { children.color = new Color( 1, 1, 1, a ); }
				}
				yield return null;
			}
		}

		/// <summary>
		/// Raises alpha from 0.4 at 8 per second until it reaches 1, about 0.075 seconds.
		/// </summary>
		private System.Collections.IEnumerator YFadeIn()
		{
			SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>( true );
			float a = 0.4f;
			while( a < 1 )
			{
				a += 8 * Time.deltaTime;

				if( renderers != null )
				{
					foreach( SpriteRenderer children in renderers ) { children.color = new Color( 1, 1, 1, a ); }
				}
				yield return null;
			}
		}

		/// <summary>
		/// With no argument it uses currentCharacter, and with neither it returns a scale of 1.
		/// </summary>
		private Vector3 GetScale( DHECharacterController cc = null )
		{
			if( cc == null )
			{
				cc = currentCharacter;
			}

			if( cc == null )
				return Vector3.one;
			return GetScale( cc.bodyType, cc.gender );
		}

		private Vector3 GetScale( DHECharacterMannequin cm )
		{
			if( cm == null )
				return Vector3.one;

			return GetScale( cm.bodyType, CharacterGender.Male );
		}

		/// <summary>
		/// Uses the shared data holder instance, falling back to loading it from Resources. It
		/// takes the scale of the first entry matching body type and gender and defaults to 1, so a
		/// 0.8 entry gives (0.8, 0.8, 1).
		/// </summary>
		private Vector3 GetScale( CharacterBodyType bodyType, CharacterGender gender )
		{
			DHECharacterDataHolder db = DHECharacterDataHolder.Instance;

			if( db == null )
			{
				db = Resources.Load<DHECharacterDataHolder>( "DHECharacterDataHolder" );
			}

			float scale = 1.0f;
			if( db )
			{
				for( int i = 0; i < db.statesSprites.Count; ++i )
				{
					DHECharacterDataHolder.SpritesSave save = db.statesSprites[i];
					if( save.charType == bodyType && save.charGender == gender )
					{
						scale = save.scale;
						break;
					}
				}
			}

			return new Vector3( scale, scale, 1 );
		}

		/// <summary>
		/// Ignores any socket, of any tag, unless a character or mannequin above it passes the size
		/// check; a socket with neither is always ignored.
		/// </summary>
		private bool ShouldIgnoreSocket( DHSocket socket )
		{
			DHECharacterController cc = socket.GetComponentInParent<DHECharacterController>();
			DHECharacterMannequin cm = socket.GetComponentInParent<DHECharacterMannequin>();

			if( this.GetSizeFit( cc ) == false && this.GetSizeFit( cm ) == false )
				return true;

			return false;
		}

		private bool GetSizeFit( DHECharacterController character )
		{
			if( character == null )
				return false;

			// A babySize item fits only Baby bodies and any other item fits only non-Baby ones:
			// babySize false on a Child gives false != false, which fits.
			if( this.babySize != ( character.bodyType == CharacterBodyType.Baby ) )
				return false;

			return true;
		}

		private bool GetSizeFit( DHECharacterMannequin mannequin )
		{
			if( mannequin == null )
				return false;
               
			if( this.babySize != ( mannequin.bodyType == CharacterBodyType.Baby ) )
				return false;

			return true;
		}
	}
}
