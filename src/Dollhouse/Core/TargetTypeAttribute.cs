using System;

namespace Dollhouse.Core
{
	/// <summary>
	/// TargetType allows us to point the actual type of a field instead of have it as an object.
	/// Useful for embedded DataStructures and IEnumerables.
	/// </summary>
	[FastSerializer.IgnoreFastSerialize]
	[AttributeUsageAttribute(AttributeTargets.Field, AllowMultiple = false)]
	public class TargetTypeAttribute : Attribute
	{
		public Type targetType;

		public TargetTypeAttribute(Type type) {
			this.targetType = type;
		}
	}
}
