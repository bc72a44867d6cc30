/*
 * A field marker for saving that carries one flag, IsLocal, which is true when no argument is
 * given.
 */
using System;

namespace Dollhouse.Core
{
	[FastSerializer.IgnoreFastSerialize]
	[AttributeUsageAttribute(AttributeTargets.Field)]
	public class ManagerSaveAttribute : Attribute
	{
		private bool isLocal = true;

		public ManagerSaveAttribute (bool local = true)
		{
			this.isLocal = local;
		}

		public bool IsLocal
		{
			get { return this.isLocal; }
		}
	}
}
