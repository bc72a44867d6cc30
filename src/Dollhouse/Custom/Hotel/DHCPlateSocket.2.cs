/*
 * Declares an RComponent subclass with an empty body that adds no members of its own.
 */
using UnityEngine;
using Dollhouse.Core;
using Daikon.Core;

namespace Dollhouse.Custom.Hotel
{
	public class DHCPlateSocket : RComponent
	{

	}
}
