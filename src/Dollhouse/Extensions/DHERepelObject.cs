/*
 * Pushes draggable objects sideways out of this object's polygon trigger. Awake moves the object
 * to the non-floor layer and records the polygon's world x range: its left edge, right edge and
 * midpoint. On every trigger-stay call, the range is first recalculated if the object is
 * interactive. The colliding object must be on the interactive layer, must not sit under the game
 * camera's root, and must be a draggable that is neither socketed nor excluded. It is then nudged
 * toward the nearer edge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Dollhouse.Core;


namespace Dollhouse.Extensions
{
	[RequireComponent (typeof(PolygonCollider2D))]
	public class DHERepelObject : MonoBehaviour {


		[Header ("Settings")] [Range (0.01f, 1.0f)]
		public float power = 0.1f;
		public bool interactive;
		[Header ("Affecting / Exclude")]
		public bool affectDraggables = true;
		public List<DHDraggableObject> excludeDraggables = new List<DHDraggableObject>();


		private List<DHDraggableObject> draggables = new List<DHDraggableObject>();
		private float xMid;
		private float xMin;
		private float xMax;


		private void Awake()
		{
			gameObject.layer = PhysicsLayer.L_NON_FLOOR();
			CalculatePeriphery();
		}

		private void CalculatePeriphery()
		{
			// Starting from the infinities lets the first point set both bounds.
			xMin = float.PositiveInfinity;
			xMax = float.NegativeInfinity;
			
			float transformX = transform.position.x;
			
			PolygonCollider2D poly = GetComponent<PolygonCollider2D>();
			poly.isTrigger = true;
			
			for (int i = 0; i < poly.points.Length; i++)
			{
				float x = transformX + poly.points[i].x;
				if (x < xMin)
				{
					xMin = x;
				}
				if (x > xMax)
				{
					xMax = x;
				}
			}
			xMid = ((xMax - xMin) * 0.5f) + xMin;
		}

		private void OnTriggerStay2D(Collider2D collider)
		{
			if (interactive)
			{
				// Recomputing on each stay keeps the bounds right while this object itself moves.
				CalculatePeriphery();
			}

			if (collider.gameObject.layer != PhysicsLayer.L_INTERACTIVE())
			{
				return;
			}
			
			if (collider.transform.root != DHGameManager.Instance.gameCamera.transform)
			{
				DHDraggableObject dho = collider.GetComponent<DHDraggableObject>();
				if (dho != null && affectDraggables)
				{
					if (dho.CurrentSocketParent != null)
					{
						return;
					}
					if (excludeDraggables.Contains(dho))
					{
						return;
					}

					Vector3 draggPos = dho.transform.position;
					// The push is power times the half-width, toward the nearer edge. For example,
					// with xMin 2, xMax 6 (mid 4) and power 0.1, a draggable at 3.5 moves by
					// (2-4)*0.1 = -0.2 to 3.3. One exactly at 4 goes left.
					draggPos.x += (draggPos.x <= xMid ? xMin - xMid : xMax - xMid) * power;
					dho.gameObject.transform.position = draggPos;
				}
			}
		}


	}
}
