/*
 * Decides whether a target object is skipped: either every target is, or the target is skipped
 * when any one rule in a list of ID and tag rules matches it.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Serializable]
	public class IgnoreOptions
	{
		[Serializable]
		public class IgnoreOption
		{
                        public FsmInt ID;

                        public FsmString tag;

			/// <summary>
			/// An option matches on the identifier ID or on the tag. A none ID, or a none or empty
			/// tag, turns that test off, and a target without an identifier can still match by tag.
			/// </summary>
			public bool ShouldIgnore(GameObject target)
			{
                                Dollhouse.Core.DHIdentifier id = null;
                                if (!ID.IsNone && DHUtilities.GetIdentifier(target, out id) && id.ID == ID.Value)
				{
					return true;
				}
				if (!tag.IsNone && tag.Value != string.Empty && target.tag == tag.Value)
				{
					return true;
				}
				return false;
			}
		}

		public IgnoreOption[] ignoreOptions;

		public FsmBool ignoreAll;

		public bool ShouldIgnore(GameObject target)
		{
			if (this.ignoreAll.Value)
			{
				return true;
			}
			if (this.ignoreOptions == null)
			{
				return false;
			}
			for (int i = 0; i < this.ignoreOptions.Length; i++)
			{
				IgnoreOption ignoreOption = this.ignoreOptions[i];
				if (ignoreOption.ShouldIgnore(target))
				{
					return true;
				}
			}
			return false;
		}
	}
}
