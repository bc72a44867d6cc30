using System;

namespace Dollhouse.Core
{
	/// <summary>
	/// Clear and all public field serialized
	/// </summary>
	[FastSerializer.IgnoreFastSerialize]
	[AttributeUsageAttribute(AttributeTargets.Class)]
	public class CommonManagerAttribute : Attribute
	{
	}
}
