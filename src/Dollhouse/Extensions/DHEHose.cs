/*
 * Draws a hose from this object to a draggable end as a sagging quadratic Bezier curve, split into
 * a back and a front LineRenderer, and keeps the particle system's play state and sort order
 * matched to the end. Each hold event redraws the hose. On release, a LateUpdate coroutine redraws
 * it every frame until the end is on the ground, then a second coroutine keeps redrawing for 1.5
 * seconds more. Curve points are stored as offsets from this object, and Points shifts them into
 * world space.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using Dollhouse.Core;
using MovementEffects;
using System.Collections.Generic;
namespace Dollhouse.Extensions
{

public class DHEHose : DHMonoBehaviour
{
	public new float cutRadius = 1f;
	public LineRenderer backLine;
	public LineRenderer frontLine;
	public float ysin;
	public float xcos;
	public float ampx, ampy;
	public float minPoint;
	public float lineWidth = 0.5f;
	public SpriteLayer layerName;
	public int layerOrder;
	public DHDraggableObject end;
	public bool isFlowing;
	public ParticleSystem particle;

	private Vector3[] points;
	public Vector3[] Points {
		get {
			if (points.Length <= 0) {
				return new Vector3[0];
				
			}
			// Each stored offset loses its z in the Vector2 cast and gets the world position
			// added.
			var returned = new Vector3[points.Length];
			int index = 0;
			 foreach (var elem in points) {
				var posElem = ((Vector2) elem);
				returned[index] = new Vector3 (posElem.x, posElem.y, 0) + WorldPosition3;
				index++;
			}
			return returned;
		}
	}

	bool repeat;
	private Renderer partRenderer;

	void Start ()
	{
		end.OnPointerHold += HandleHold;
		end.OnPointerUp += HandleRelease;
		if (particle != null) {
			partRenderer = particle.GetComponent<Renderer> ();
			if (isFlowing) {
				particle.Play ();
			} else {
				particle.Stop ();
			}
		}
	}

	void HandleRelease (object sender, Vector2 position)
	{
		// The tag includes the hash code, so each hose kills only its own coroutine. Killing first
		// keeps repeated releases from stacking redraw loops.
		Timing.KillCoroutines ("moverope" + this.GetHashCode ());
		Timing.RunCoroutine (YMoveRope (), Segment.LateUpdate, "moverope" + this.GetHashCode ());
	}

	void HandleHold (object sender, Vector2 position)
	{
		MoveRope (end.WorldPosition3 - WorldPosition3);
	}

	void SetParticle (int order)
	{
		if (particle == null) {
			return;
		}
		if (particle.isPlaying && !isFlowing) {
			particle.Stop ();
		} else if (!particle.isPlaying && isFlowing) {
			partRenderer.sortingOrder = end.SortingOrder;
			particle.Play ();
		}
		if (partRenderer == null) {
			return;	
		}
		partRenderer.sortingOrder = order;
	}



	IEnumerator<float> YMoveRope ()
	{
		while (!end.Physics.IsOnGround) {
			MoveRope (end.WorldPosition3 - WorldPosition3);
			yield return 0f;
		}
		// After the end lands, the shared repeat flag lets a second coroutine redraw every
		// LateUpdate until the wait below ends and clears it.
		repeat = true;
		Timing.KillCoroutines ("moveroper" + GetHashCode ());
		Timing.RunCoroutine (YMoveRopeRepeat (), Segment.LateUpdate, "moveroper" + GetHashCode ());


		yield return Timing.WaitForSeconds (1.5f);
		repeat = false;
		Timing.KillCoroutines ("moveroper" + GetHashCode ());
	}

	IEnumerator<float> YMoveRopeRepeat ()
	{
		while (repeat) {
			MoveRope (end.WorldPosition3 - WorldPosition3);
			yield return 0f;
		}
	}

	Vector3[] MakeSmoothCurve (Vector2[] arrayToCurve, float smoothness)
	{
		List<Vector2> points;
		List<Vector3> curvedPoints;
		int pointsLength = 0;
		int curvedLength = 0;

		if (smoothness < 1.0f)
			smoothness = 1.0f;
		
		pointsLength = arrayToCurve.Length;
		// Example: 3 control points with smoothness 3 give curvedLength 8, so the loop takes 9
		// samples at t = 0, 0.125, … 1.
		curvedLength = (pointsLength * Mathf.RoundToInt (smoothness)) - 1;
		curvedPoints = new List<Vector3> (curvedLength);

		float t = 0.0f;
		for (int pointInTimeOnCurve = 0; pointInTimeOnCurve < curvedLength + 1; pointInTimeOnCurve++) {
			t = Mathf.InverseLerp (0, curvedLength, pointInTimeOnCurve);

			points = new List<Vector2> (arrayToCurve);
			
			// Repeated linear interpolation leaves the curve point for t in points[0]. With three
			// control points this is (1-t)²P0 + 2t(1-t)P1 + t²P2.
			for (int j = pointsLength - 1; j > 0; j--) {
				for (int i = 0; i < j; i++) {
					points [i] = (1 - t) * points [i] + t * points [i + 1];
				}
			}

			curvedPoints.Add (new Vector3 (points [0].x, points [0].y));
		}
		return curvedPoints.ToArray ();
	}



	public void MoveRopeEnd (Vector2 endpos, bool isKinematic = false)
	{
		end.Physics.Kinematic = isKinematic;
		end.WorldPosition = endpos;
		MoveRope (end.LocalPosition3);
	}

	public void SetParticle ()
	{
		if (end == null) {
			return;
		}
		SetParticle (end.SortingOrder);
	}

	public void SetParticle (bool flow)
	{
		if (end == null) {
			return;
		}
		isFlowing = flow;
		SetParticle (end.SortingOrder);
	}

	public void MoveRope (Vector2 endpos)
	{


		Vector2[] points = new Vector2[3];
		List<Vector3> back = new List<Vector3> ();
		List<Vector3> front = new List<Vector3> ();

		points [0] = Vector2.zero;
		points [2] = endpos;


		var dist = Mathf.Abs (Vector3.Distance (points [0], points [2]));
		if (dist == 0) {
			dist = 0.01f;
		}


		// The control point sits below the chord's midpoint by the distance clamped to 2.1–3.1.
		// Example: endpos (4,0) gives a distance of 4, clamped to 3.1, so the control point is
		// (2,-3.1); minPoint then caps how low it can go.
		points [1] = endpos / 2;
		dist = Mathf.Clamp (dist, 2.1f, 3.1f);
		points [1] = points [1] + new Vector2 (0, -dist);



		if (points [1].y <= minPoint) {
			points [1].y = minPoint;
		}

		this.points = MakeSmoothCurve (points, 3f);



		foreach (var elem in this.points) {
			if (Mathf.Abs (Vector3.Distance (elem, Vector3.zero)) > cutRadius) {

				// When the curve first leaves cutRadius, the last back point is copied to the
				// start of the front line so the two lines meet without a gap.
				if (back.Count != 0 && front.Count == 0) {
					front.Add (back.Last ());
				}

				front.Add (elem);
			} else {
				back.Add (elem);
			}
		}

		if (back.Count == 0) {
			backLine.enabled = false;
		} else { 
			backLine.enabled = true;
			backLine.sortingLayerName = layerName.ToString ();
			backLine.sortingOrder = layerOrder;
			backLine.SetWidth (lineWidth, lineWidth);
			backLine.SetVertexCount (back.Count);
			backLine.SetPositions (back.ToArray ());
		}

		if (front.Count == 0) {
			frontLine.enabled = false;
		} else {
			frontLine.enabled = true;
			frontLine.sortingLayerName = layerName.ToString ();
			// The front part sorts with the dragged end, while the back part keeps the fixed
			// layerOrder.
			frontLine.sortingOrder = end.SortingOrder;
			frontLine.SetWidth (lineWidth, lineWidth);
			frontLine.SetVertexCount (front.Count);
			frontLine.SetPositions (front.ToArray ());
		}

		if (front.Count > 0 && back [back.Count - 1] != front [0])
			frontLine.enabled = false;



		SetParticle (end.SortingOrder);

	}

	void OnDrawGizmosSelected ()
	{
		Gizmos.DrawWireSphere (WorldPosition, cutRadius);
	}

}
}
