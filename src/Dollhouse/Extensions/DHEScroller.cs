/*
 * Shows one GameObject from a list at a time and slides horizontally between them when the left or
 * right button is pressed. A click places the neighbouring object slideDistance beside the current
 * one, activates it and starts the Scroll coroutine. Scroll moves both objects by slideDistance
 * over slideTime, deactivates the old one and updates activeSet. disableInput blocks clicks until
 * a slide ends, and LoopCheck wraps indices at the ends when loop is on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Extensions
{
	public class DHEScroller : Dollhouse.Core.DHMonoBehaviour
	{
		public Dollhouse.Core.DHClickableObject rightButton = null;
		public Dollhouse.Core.DHClickableObject leftButton = null;

		public float slideDistance;
		public float slideTime;

		public List<GameObject> objects;

		public AudioClip dressChangeSound;
		public AudioClip scrollSound = null;
		[Range( 0.0f, 1.0f )]
		public float scrollVolume;

		public bool loop = false;

		public int activeSet = 0;

		private Core.DHMonoBehaviour.Delegate OnReachedLeftEnd = null;
		private Core.DHMonoBehaviour.Delegate OnReachedRightEnd = null;
		private Core.DHMonoBehaviour.Delegate OnScroll;

		private GameObject next, current;

		private bool disableInput;

		/// <summary>
		/// Waits two end-of-frame yields before subscribing and showing objects[activeSet]; a zero
		/// slideTime is raised to 0.1 because Scroll divides by it.
		/// </summary>
		IEnumerator Start()
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			if( slideTime == 0 )
			{
				slideTime = 0.1f;
			}

			rightButton.OnPointerDown += HandleRightClick;
			leftButton.OnPointerDown += HandleLeftClick;

			foreach( GameObject scrollObject in objects )
			{
				scrollObject.SetActive( false );
			}

			current = objects[ activeSet ];
			current.SetActive( true );
		}

		private void HandleLeftClick( object sender, Vector2 position )
		{
			//ignore input if first object in scroller and loop is turned off
			if( ( !loop && activeSet - 1 == -1 ) || disableInput )
				return;

			if( scrollSound != null )
			{
				Dollhouse.Core.ManagerSingleton<Dollhouse.Core.DHSoundManager>.Instance.Play( scrollSound, scrollVolume );
			}

			// The previous object is placed slideDistance to the left of the current one and
			// slides right into view.
			next = objects[ LoopCheck( activeSet - 1 ) ];
			next.transform.position = objects[ LoopCheck( activeSet ) ].transform.position - new Vector3( slideDistance, 0, 0 );
			next.SetActive( true );

			if( ( !loop && activeSet - 1 == -1 ) && OnReachedLeftEnd != null )
				OnReachedLeftEnd( this );

			StartCoroutine( Scroll( false ) );
		}

		private void HandleRightClick( object sender, Vector2 position )
		{
			//ignore input if last object in scroller and loop is turned off
			if( ( !loop && activeSet + 1 == objects.Count ) || disableInput )
				return;

			if( scrollSound != null )
			{
				Dollhouse.Core.ManagerSingleton<Dollhouse.Core.DHSoundManager>.Instance.Play( scrollSound, scrollVolume );
			}

			next = objects[ LoopCheck( activeSet + 1 ) ];
			// The next object is placed slideDistance to the right and slides left into view.
			next.transform.position = objects[ LoopCheck( activeSet ) ].transform.position + new Vector3( slideDistance, 0, 0 );
			next.SetActive( true );

			if( ( !loop && activeSet + 1 == objects.Count ) && OnReachedRightEnd != null )
				OnReachedRightEnd( this );

			StartCoroutine( Scroll( true ) );
		}

		/// <summary>
		/// With loop on, a step past either end wraps: with 3 objects, 3 becomes 0 and -1 becomes
		/// 2. Without loop, the value is returned unchanged.
		/// </summary>
		int LoopCheck( int nr )
		{
			if( loop )
			{
				if( nr >= objects.Count )
				{
					return 0;
				}
				else
				if( nr < 0 )
				{
					return objects.Count - 1;
				}
			}
			return nr;
		}

		IEnumerator Scroll( bool slideLeft )
		{
			if( OnScroll != null )
			{
				OnScroll( this );
			}

			disableInput = true;

			//map start and end points for scroll
			Vector3 nextStartPos = next.transform.position;
			Vector3 currentStartPos = current.transform.position;

			Vector3 nextEndPos = !slideLeft ? nextStartPos + new Vector3( slideDistance, 0, 0 ) : nextStartPos - new Vector3( slideDistance, 0, 0 );
			Vector3 currentEndPos = !slideLeft ? currentStartPos + new Vector3( slideDistance, 0, 0 ) : currentStartPos - new Vector3( slideDistance, 0, 0 );

			float endTime = Time.time + slideTime;

			//perform scroll during given time
			while( Time.time <= endTime )
			{
				// The fraction runs from 0 at the start to 1 at endTime: with slideTime 0.5, 0.25
				// seconds in it is 0.5.
				next.transform.position = Vector3.Lerp( nextStartPos, nextEndPos, 1.0f - ( endTime - Time.time ) * ( 1.0f / slideTime ) );
				current.transform.position = Vector3.Lerp( currentStartPos, currentEndPos, 1.0f - ( endTime - Time.time ) * ( 1.0f / slideTime ) );
				yield return null;
			}

			//ensure end positions
			next.transform.position = nextEndPos;
			current.transform.position = currentEndPos;

			current.SetActive( false );
			current = next;
			next = null;

			// slideLeft is set by a right click, so the index moves up; LoopCheck wraps it when
			// loop is on.
			activeSet = slideLeft ? LoopCheck( activeSet = activeSet + 1 ) : LoopCheck( activeSet = activeSet - 1 );

			disableInput = false;
			yield return null;
		}
	}
}
