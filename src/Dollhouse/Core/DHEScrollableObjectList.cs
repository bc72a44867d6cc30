/*
 * Lays out the children of objectsParent in pages of colsPerPage by rowsPerPage grid cells and
 * animates page changes by sliding and scaling each object. After a load, each child is wrapped in
 * a ScrollableItem, whose new parent Transform sits under a runtime container. ShowPage then sends
 * the old page's items out and brings the new page's items in, and Update advances every item each
 * frame. Before a save, the children return to objectsParent and the wrappers are destroyed, so
 * the list is rebuilt on the next load. A pause timer and the showing flag gate page changes from
 * the arrow buttons.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

namespace Dollhouse.Core
{
	public class DHEScrollableObjectList : DHMonoBehaviour
	{
		public enum enumSlideType
		{
			None,
			Horizontal,
			Vertical,
			HorizontalLerp,
			VerticalLerp
		}

		/// <summary>
		/// Per-object animator: moves and scales a wrapper Transform toward the targets set by
		/// SetPosition and SetScale, and switches off physics simulation of the object's bodies
		/// while it moves.
		/// </summary>
		[System.Serializable]
		private class ScrollableItem
		{
			public Transform parent;
			public Transform item;
			/// <summary>
			/// Current local position of the wrapper; written to parent each frame while moving or
			/// scaling.
			/// </summary>
			public Vector3 curPos;
			public float positionSpeed = 2.0f;
			public float scaleSpeed = 1.0f;
			/// <summary>
			/// Scale progress in 0..1, mapped through scaleCurve before it is applied to parent.
			/// </summary>
			public float curScale;
			public float dstScale;
			public AnimationCurve scaleCurve = AnimationCurve.EaseInOut( 0.0f, 0.0f, 1.0f, 1.0f );
			/// <summary>
			/// True steps a fixed distance per frame with MoveTowards; false eases with Lerp scaled
			/// by delta time.
			/// </summary>
			public bool linear;
			/// <summary>
			/// When true the item is leaving: scale runs toward 0 and, once the move ends, the
			/// wrapper is parked at offPos.
			/// </summary>
			public bool off;

			private Vector3 dstPos;
			private Vector3 offPos;
			private bool doPos;
			private bool doScale;
			private Collider2D[] colliders;
			private bool scrolling;
			private bool persistent;
			private bool disabled;
			/// <summary>
			/// Holds only the bodies this item switched off, so re-enabling leaves alone any body
			/// that was already unsimulated.
			/// </summary>
			private List<Rigidbody2D> disabledList = new List<Rigidbody2D>();

			/// <summary>
			/// The item is reparented under the wrapper with its local position kept, and the
			/// wrapper starts parked far above the scene and marked off, so nothing shows until a
			/// page brings it in.
			/// </summary>
			public ScrollableItem( Transform _parent, Transform _item, bool _persistent )
			{
				parent = _parent;
				item = _item;
				Vector3 p = item.localPosition;
				item.SetParent( parent, false );
				item.localPosition = p;

				offPos = Vector3.up * 9999.0f;
				parent.position = offPos;

				off = true;

				// Colliders are gathered once here; an item with none never has its physics
				// toggled in Update.
				colliders = item.GetComponentsInChildren<Collider2D>();
				persistent = _persistent;
			}

			/// <summary>
			/// Jumps the current position to start so the slide begins there, then targets
			/// destination.
			/// </summary>
			public void SetPosition(Vector3 start, Vector3 destination)
			{
				curPos = start;
				this.SetPosition( destination );
			}

			public void SetPosition( Vector3 destination )
			{
				dstPos = destination;
				doPos = true;
			}

			/// <summary>
			/// A negative scale keeps curScale as is; otherwise animation restarts from the given
			/// value. Direction comes from off, so off must be set before this call.
			/// </summary>
			public void SetScale( float scale = -1.0f )
			{
				if( scale >= 0.0f )
				{
					curScale = scale;
				}
				dstScale = off ? 0.0f : 1.0f;
				doScale = true;
			}

			public void Update()
			{
				// Captured before this frame's steps, so physics is re-enabled only on the frame
				// after both animations have finished.
				scrolling = doPos || doScale;

				if( doPos )
				{
					if( linear )
					{
						// Frame-based step: at positionSpeed 2 each frame moves 0.06 units,
						// whatever the frame rate.
						curPos = Vector3.MoveTowards( curPos, dstPos, 0.03f * positionSpeed );
					}
					else
					{
						curPos = Vector3.Lerp( curPos, dstPos, Time.deltaTime * positionSpeed );
					}

					// Within 0.001 of the target the move ends; a leaving item jumps to offPos
					// instead of resting at its target.
					if( Vector3.Distance( curPos, dstPos ) < 0.001f )
					{
						if( off )
						{
							curPos = offPos;
						}
						else
						{
							curPos = dstPos;
						}
						doPos = false;
					}

					// While scaling, the block below writes the position, so it is written here
					// only when no scale is running.
					if( !doScale )
					{
						parent.localPosition = curPos;
					}
				}

				if( doScale )
				{
					if( off )
					{
						// Example: at scaleSpeed 2, going from 1 to 0 takes about half a second;
						// the value is clamped and scaling stops at either end.
						curScale -= Time.deltaTime * scaleSpeed;
					}
					else
					{
						curScale += Time.deltaTime * scaleSpeed;
					}

					if( curScale <= 0.0f )
					{
						curScale = 0.0f;
						doScale = false;
					}
					else
					if( curScale >= 1.0f )
					{
						curScale = 1.0f;
						doScale = false;
					}

					parent.localScale = Vector3.one * scaleCurve.Evaluate( curScale );
					parent.localPosition = curPos;
				}

				// Persistent items and items without colliders keep their bodies simulated
				// throughout.
				if( persistent || colliders.Length == 0 )
				{
					return;
				}

				if( scrolling && !disabled )
				{
					EnableDisableColliders( false );
				}
				else
				if( !scrolling && disabled )
				{
					EnableDisableColliders( true );
				}
			}

			/// <summary>
			/// Disabling records each simulated Rigidbody2D under the item and turns it off;
			/// enabling restores just those and clears the record.
			/// </summary>
			public void EnableDisableColliders( bool enable )
			{
				if( enable )
				{
					for( int l = 0; l < disabledList.Count; l++ )
					{
						disabledList[l].simulated = true;
					}
					disabledList.Clear();
				}
				else
				{
					disabledList.Clear();
					Rigidbody2D[] bodies = item.GetComponentsInChildren<Rigidbody2D>();
					for( int b = 0; b < bodies.Length; b++ )
					{
						if( !bodies[b].simulated )
						{
							continue;
						}
						bodies[b].simulated = false;
						disabledList.Add( bodies[b] );
					}
				}

				disabled = !enable;
			}
		}

		public enum enumTemplateUsage
		{
			None,
			Sequential,
			Random
		}

		public enum emumEffectType
		{
			None,
			Scale
		}

		public Delegate OnNext = null;
		public Delegate OnPrevious = null;

		[Header( "References" )]
		public Transform objectsParent = null;
		public DHClickableObject rightButton = null;
		public DHClickableObject leftButton = null;

		[Header( "Templates" )]
		public enumTemplateUsage templateUsage = enumTemplateUsage.None;
		public Transform[] templates;

		/// <summary>
		/// A page number, not an item index; GetTrueIndex overwrites it with the clamped or wrapped
		/// page.
		/// </summary>
		public int currentPage = 0;
		public bool loop = false;
		public bool beginInPlace = false;

		[Tooltip( "Keeps objects active while scrolling." )]
		public bool persistentObjects = false;

		/// <summary>
		/// pause is the minimum number of seconds between accepted page changes, enforced through
		/// timer.
		/// </summary>
		[Header( "Settings" )]
		public float pause = 1.0f;

		public AudioClip scrollAudio = null;
		[Range( 0.0f, 1.0f )]
		public float scrollVolume;

		public int colsPerPage = 2;
		public int rowsPerPage = 2;
		public float colsDistance = 1.0f;
		public float rowsDistance = 1.0f;
		public bool showing = true;

		[Header( "Scrolling" )]
		public bool scrollEntirePage = true;
		public float speedMultiplier = 1.0f;

		public enumSlideType slideIn = enumSlideType.None;
		public enumSlideType slideOut = enumSlideType.None;
		[Header( "Sliding" )]
		public float slideOffset = 4.0f;
		public float slideSpeed = 2.0f;
		public bool monoDirection = false;

		public emumEffectType effectIn = emumEffectType.None;
		public emumEffectType effectOut = emumEffectType.None;
		[Header( "Effects" )]
		public AnimationCurve scaleCurve = AnimationCurve.EaseInOut( 0.0f, 0.0f, 1.0f, 1.0f );
		public float scaleSpeed = 1.0f;

		[Header( "Options" )]
		[SerializeField]
		private bool isStatic = false;

		private Transform container = null;
		private List<ScrollableItem> items = new List<ScrollableItem>();
		/// <summary>
		/// Time.time before which ShowPage ignores calls.
		/// </summary>
		private float timer = 0.0f;
		/// <summary>
		/// Item index of the first cell of the page on screen; -1 until a page is shown, so the
		/// first hide pass in ShowPage stops at once.
		/// </summary>
		private int currentIndex = -1;
		private bool canChangePage = true;
		/// <summary>
		/// +1 or -1, set by GetTrueIndex; picks the side items slide from unless monoDirection is
		/// set.
		/// </summary>
		private int scrollDir = 1;

		/// <summary>
		/// Rich-text tags wrapped around this component's log messages.
		/// </summary>
		private string error1 = "<color=#004488ff><b>", error2 = "</b></color>";

		/// <summary>
		/// Without objectsParent the component disables itself before subscribing to anything. The
		/// container gets DontSave, so the wrappers are not saved with the scene.
		/// </summary>
		private void Awake()
		{
			if( objectsParent == null )
			{
				UnityEngine.Debug.LogError( error1 + "Objects Parent is null. Please add a reference to a Transform that holds the objects." + error2 );
				enabled = false;
				return;
			}

			DHSharing.Instance.onBeforeSave += OnBeforeSave;
			DHSharing.Instance.onAfterLoad += OnAfterLoad;

			if( rightButton )
			{
				rightButton.OnPointerDown += ShowNext;
			}

			if( leftButton )
			{
				leftButton.OnPointerDown += ShowPrevious;
			}

			GameObject g = new GameObject( "RUNTIME LIST" );
			g.hideFlags = HideFlags.DontSave;

			container = g.transform;
			container.SetParent( transform, false );
		}

		private void Start()
		{
			// When saving is disabled the list is built here directly; otherwise it is built when
			// the onAfterLoad event fires.
			if( !DHGameManager.Instance.enableSaving )
			{
				OnAfterLoad();
			}
		}

		/// <summary>
		/// A static list is left untouched. Otherwise each item goes back under objectsParent with
		/// its local position; walking the list in reverse re-appends them in their original
		/// sibling order. The wrappers are then destroyed and the list emptied.
		/// </summary>
		private void OnBeforeSave()
		{
			if( isStatic )
			{
				return;
			}

			for( int i = items.Count - 1; i >= 0; i-- )
			{
				Transform child = items[i].item;
				Vector3 v = child.localPosition;
				child.SetParent( objectsParent );
				child.localPosition = v;
			}

			foreach( Transform child in container.transform )
			{
				Destroy( child.gameObject );
			}
			items.Clear();
		}

		private void OnDestroy()
		{
			DHSharing.Instance.onBeforeSave -= OnBeforeSave;
			DHSharing.Instance.onAfterLoad -= OnAfterLoad;

			if( rightButton )
			{
				rightButton.OnPointerDown -= ShowNext;
			}

			if( leftButton )
			{
				leftButton.OnPointerDown -= ShowPrevious;
			}
		}

		private void OnAfterLoad()
		{
			// Children are taken from the last index down because AddItem moves each one out of
			// objectsParent; items therefore holds them in reverse child order.
			for( int i = objectsParent.childCount - 1; i >= 0; i--)
			{
				AddItem( objectsParent.GetChild( i ) );
			}

			// Resetting timer lets the first page through the pause gate, and the speed factor of
			// 10000 with force makes slides and scales finish almost at once.
			timer = -1.0f;
			ShowPage( currentPage, 10000.0f, true, true );
			ShowHide( showing );
		}

		/// <summary>
		/// Adds an existing Transform with all subobjects as a managed item.
		/// </summary>
		public void AddItem( Transform t )
		{
			// Each item gets its own wrapper GameObject under the container; a chosen template is
			// instantiated inside that wrapper next to the item.
			GameObject g = new GameObject( t.name );
			g.transform.SetParent( container );

			Transform template = null;
			if( templates.Length > 0 )
			{
				switch( templateUsage )
				{
					case enumTemplateUsage.Random:
						{
							if( templates.Length == 1 )
							{
								template = templates[0];
							}
							else
							{
								template = templates[UnityEngine.Random.Range( 0, templates.Length )];
							}
						}
						break;
					case enumTemplateUsage.Sequential:
						{
							// childCount already includes the new wrapper, so with an empty
							// container and 3 templates the first item gets templates[1], the
							// second templates[2] and the third templates[0].
							int index = container.childCount % templates.Length;
							template = templates[index];
						}
						break;
				}

				if( template )
				{
					Instantiate( template, g.transform );
				}
			}

			ScrollableItem si = new ScrollableItem( g.transform, t, persistentObjects );

			items.Add( si );
		}

		public void ShowPrevious( object sender, Vector2 position )
		{
			// Ignored while hidden; a page past either end is clamped or wrapped by GetTrueIndex.
			if( showing )
			{
				ShowPage( currentPage - 1 );
			}
		}

		public void ShowNext( object sender, Vector2 position )
		{
			if( showing )
			{
				ShowPage( currentPage + 1 );
			}
		}

		/// <summary>
		/// Shows a page based on the index of the item, not the index of the page.
		/// </summary>
		public void ShowPageByItemIndex( int itemindex )
		{
			if( !showing )
			{
				return;
			}

			int fullpage = colsPerPage * rowsPerPage;
			if( fullpage == 0 )
			{
				return;
			}

			// Integer division maps an item to its page: with 2x2 pages, item 5 is on page 1.
			ShowPage( itemindex / fullpage );
		}

		/// <summary>
		/// Shows a specific page and hides the last based on overrideSpeed.
		/// Can be used silently with a high overrideSpeed to fast-forward to a page.
		/// </summary>
		public void ShowPage( int newPage, float overrideSpeed = 1.0f, bool silent = false, bool force = false )
		{
			// force skips both the showing check and the same-page check, which OnAfterLoad needs
			// for its first layout.
			if( !showing && !force )
			{
				return;
			}

			if( !canChangePage || colsPerPage <= 0 || rowsPerPage <= 0 )
			{
				return;
			}

			if( timer > Time.time )
			{
				return;
			}
			// The timer is set before the same-page check, so a rejected same-page call also
			// starts a new pause.
			timer = Time.time + pause;

			int pageIndex = GetTrueIndex( newPage );
			if( pageIndex == currentIndex && !force )
			{
				return;
			}

			// Cells are centred on the container origin: with 2 columns 1 apart, centerX is 0.5
			// and the columns sit at x -0.5 and 0.5.
			float centerX = ( ( colsPerPage - 1 ) * colsDistance ) * 0.5f, x;
			float centerY = ( ( rowsPerPage - 1 ) * rowsDistance ) * 0.5f, y;

			bool valid = true;
			// The first pass sends the previous page's items out through the same cell layout; it
			// stops at the first index past the list, so a short last page touches only existing
			// items.
			int index = currentIndex;
			for( int i = 0; i < rowsPerPage; i++ )
			{
				for( int j = 0; j < colsPerPage; j++ )
				{
					if( index < 0 || index >= items.Count )
					{
						valid = false;
						break;
					}

					x = ( j * colsDistance ) - centerX;
					y = ( i * rowsDistance ) - centerY;

					ShowHide( false, items[index++], new Vector2( x, y ), overrideSpeed );
				}
				if( !valid )
					break;
			}

			valid = true;
			// The second pass brings in the new page's items, starting at pageIndex.
			index = pageIndex;
			for( int i = 0; i < rowsPerPage; i++ )
			{
				for( int j = 0; j < colsPerPage; j++ )
				{
					if( index < 0 || index >= items.Count )
					{
						valid = false;
						break;
					}

					x = ( j * colsDistance ) - centerX;
					y = ( i * rowsDistance ) - centerY;

					ShowHide( true, items[index++], new Vector2( x, y ), overrideSpeed );
				}
				if( !valid )
					break;
			}

			if( !silent && scrollAudio )
			{
				ManagerSingleton<DHSoundManager>.Instance.Play( scrollAudio, scrollVolume );
			}
			currentIndex = pageIndex;
		}

		private void ShowHide( bool show, ScrollableItem item, Vector3 pos, float overrideSpeed = 1.0f )
		{
			if( scaleSpeed < 0.5f )
			{
				UnityEngine.Debug.Log( error1 + "ScaleSpeed may be too low. May cause unexpected behaviour." + error2 );
			}

			// Speeds multiply: slideSpeed 2, speedMultiplier 1 and overrideSpeed 1 give
			// positionSpeed 2.
			item.positionSpeed = slideSpeed * speedMultiplier * overrideSpeed;
			item.scaleSpeed = scaleSpeed * speedMultiplier * overrideSpeed;
			item.off = !show;
			item.scaleCurve = scaleCurve;
			if( show )
			{
				switch( slideIn )
				{
					// With no slide the item starts 0.01 above its cell and creeps down 0.0003 per
					// frame, so it appears essentially in place.
					case enumSlideType.None:
						item.linear = true;
						item.positionSpeed = 0.01f;
						item.SetPosition( pos + ( Vector3.up * 0.01f ), pos );
						break;
					case enumSlideType.Horizontal:
					case enumSlideType.HorizontalLerp:
						item.linear = slideIn == enumSlideType.Horizontal ? true : false;
						// Arriving items start slideOffset to the right when scrollDir is +1 and
						// to the left when it is -1; monoDirection always uses the right.
						item.SetPosition( pos + ( Vector3.right * slideOffset * ( !monoDirection ? scrollDir : 1 ) ), pos );
						break;
					case enumSlideType.Vertical:
					case enumSlideType.VerticalLerp:						
						item.linear = slideIn == enumSlideType.Vertical ? true : false;
						item.SetPosition( pos + ( Vector3.up * slideOffset * ( !monoDirection ? scrollDir : 1 ) ), pos );
						break;
				}

				switch( effectIn )
				{
					case emumEffectType.Scale:
						// The scale effect grows the item from 0; otherwise scale goes straight to
						// 1.
						item.SetScale( 0.0f );
						break;
					default:
						item.SetScale( 1.0f );
						break;
				}
			}
			else
			{
				switch( slideOut )
				{
					// Even with no slide a move is started, since the item is parked at offPos
					// only when a move ends.
					case enumSlideType.None:
						item.linear = true;
						item.positionSpeed = 0.1f;
						item.SetPosition( pos + ( Vector3.up * 0.001f ) );
						break;
					case enumSlideType.Horizontal:
					case enumSlideType.HorizontalLerp:
						item.linear = slideOut == enumSlideType.Horizontal ? true : false;
						// Leaving items head the opposite way from where arriving items start, so
						// both pages travel in the same direction.
						item.SetPosition( pos - ( Vector3.right * slideOffset * ( !monoDirection ? scrollDir : 1 ) ) );
						break;
					case enumSlideType.Vertical:
					case enumSlideType.VerticalLerp:						
						item.linear = slideOut == enumSlideType.Vertical ? true : false;
						item.SetPosition( pos - ( Vector3.up * slideOffset * ( !monoDirection ? scrollDir : 1 ) ) );
						break;
				}

				// Without the scale effect, a leaving item keeps its scale until it is parked.
				switch( effectOut )
				{
					case emumEffectType.Scale:
						item.SetScale( 1.0f );
						break;
				}
			}
		}

		/// <summary>
		/// Toggles visibility of all items, isn't reliant on alpha.
		/// Use this instead of enabling or disabling the object itself, currently playing animations won't be able to fade out.
		/// </summary>
		public void ShowHideToggle()
		{
			ShowHide( !showing );
		}

		/// <summary>
		/// Sets visibility of all items, isn't reliant on alpha/
		/// Use this instead of enabling or disabling the object itself, currently playing animations won't be able to fade out.
		/// </summary>
		public void ShowHide( bool show )
		{
			// Deactivating the container hides every wrapper at once; ShowPage and the button
			// handlers also check showing.
			showing = show;
			container.gameObject.SetActive( show );
		}

		private void Update()
		{
			// Every item is advanced every frame, parked ones included; an idle item only checks
			// its flags.
			for( int i = 0, l = items.Count; i < l; i++ )
			{
				ScrollableItem item = items[i];
				item.Update();
			}
		}

		/// <summary>
		/// Returns the first element (not page) index of the page based on number of objects on their respective axis.
		/// </summary>
		private int GetTrueIndex( int newPage )
		{
			int elementsPerPage = 0;
			if( scrollEntirePage )
			{
				elementsPerPage = colsPerPage * rowsPerPage;
			}
			else
			{
				elementsPerPage = colsPerPage * rowsPerPage;
			}

			// scrollDir comes from the requested page before clamping.
			scrollDir = newPage <= currentPage ? -1 : 1;

			// maxPages rounds up: 5 items at 4 per page give 2 pages.
			int maxPages = items.Count / elementsPerPage;
			if( maxPages * elementsPerPage < items.Count )
			{
				maxPages += 1;
			}

			// Page -1 becomes the last page with loop and 0 without; a page past the end becomes 0
			// with loop and the last page without. The returned first-item index for page 1 at 4
			// per page is 4.
			if( newPage < 0 )
			{
				newPage = loop ? maxPages - 1 : 0;
			}
			else
			if( newPage >= maxPages )
			{
				newPage = loop ? 0 : maxPages - 1;
			}
			currentPage = newPage;

			int pageIndex = newPage * elementsPerPage;
			return pageIndex;
		}
	}
}
