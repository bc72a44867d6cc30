/*
 * Empty attribute that marks classes, structs, properties and fields; it carries no data.
 */
using System;
namespace FastSerializer
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Field)]
	public class IgnoreFastSerialize : Attribute
	{
	}
}
