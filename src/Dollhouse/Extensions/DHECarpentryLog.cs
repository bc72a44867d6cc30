/*
 * Tracks which carpentry tools have worked this log and swaps its sprite once a tool pair is
 * complete. WorkingOnTheLog is the entry point: it checks the tool, flags every matching
 * combination slot, then applies the first combination whose two slots are both flagged, which
 * also stops further work.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;
using System;

namespace Dollhouse.Extensions
{
	public class DHECarpentryLog : DHInteractive 
	{
		/// <summary>
		/// One recipe: two tools, a worked flag for each, and the sprite shown once both flags are
		/// set.
		/// </summary>
		[Serializable]
		public struct Combinations
		{
			public DHECarpentry.Tools tool1;
			public bool hasBeenWorkedTool1;
			public DHECarpentry.Tools tool2;
			public bool hasBeenWorkedTool2;
			public Sprite result;
		}

		public Combinations[] combinations;

		public bool canBeWorked = true;

		private void Start()
		{
		}

		protected override void OnPointerUp(object sender, Vector2 position)
		{

		}

		protected override void OnPointerDown(object sender, Vector2 postition)
		{

		}

		/// <summary>
		/// Returns false once the log is locked or when no combination names the tool; an empty
		/// array also gives false.
		/// </summary>
		public bool CanBeWorked(DHECarpentry.Tools tool)
		{
			if (canBeWorked) {
				foreach (Combinations c in combinations) {
					if (tool == c.tool1 || tool == c.tool2)
						return true;
				}
			}
			return false;
		}

		private void WorkingWith(DHECarpentry.Tools tool)
		{
			// Writes through combinations[i] because Combinations is a struct; setting the flag on
			// a foreach copy would be lost.
			for(int i = 0; i < combinations.Length; i++) {
				if(tool == combinations[i].tool1)
					combinations[i].hasBeenWorkedTool1 = true;

				if(tool == combinations[i].tool2)
					combinations[i].hasBeenWorkedTool2 = true;
			}
		}

		/// <summary>
		/// Example: with one entry (saw, plane), working with saw then plane sets both flags and
		/// shows its result.
		/// </summary>
		private void CombinationFound()
		{
			foreach (Combinations c in combinations) {
				if(c.hasBeenWorkedTool1 && c.hasBeenWorkedTool2)
				{
					canBeWorked = false;
					GetComponentInChildren<SpriteRenderer>().sprite = c.result;
					return;
				}
			}
		}

		public void WorkingOnTheLog(DHECarpentry.Tools tool)
		{
			if(CanBeWorked(tool))
			{
				WorkingWith(tool);
				CombinationFound();
			}
		}
	}
}
