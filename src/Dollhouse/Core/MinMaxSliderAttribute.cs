/*
 * A property attribute for fields that holds a fixed min and max range, set once in the
 * constructor.
 */
using System;
using UnityEngine;

namespace Dollhouse.Core
{
	[FastSerializer.IgnoreFastSerialize]
	[AttributeUsageAttribute(AttributeTargets.Field)]
	public class MinMaxSliderAttribute : PropertyAttribute
	{
        public readonly float min;
        public readonly float max;

		public MinMaxSliderAttribute (float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}
}
