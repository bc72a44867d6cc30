/*
 * A field attribute that records one tag category type, passed to the constructor and kept in
 * targetType.
 */
using System;

namespace Dollhouse.Core
{
	[FastSerializer.IgnoreFastSerialize]
	[AttributeUsageAttribute(AttributeTargets.Field)]
	public class TagTypeAttribute : Attribute
	{
		public Core.DHTagsDefinitions.TagCategory.Type targetType;

		public TagTypeAttribute(DHTagsDefinitions.TagCategory.Type type)
		{
			this.targetType = type;
		}
	}
}
