/*
 * A marker property attribute with no data, excluded from fast serialization.
 */
using UnityEngine;

namespace Dollhouse.Core
{
	[FastSerializer.IgnoreFastSerialize]
	public class EnumFlagsAttribute : PropertyAttribute
	{
		public EnumFlagsAttribute()
		{
		}
	}
}
