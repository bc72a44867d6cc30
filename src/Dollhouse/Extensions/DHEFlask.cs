/*
 * Holds only a particle colour and has no behaviour of its own.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
	public class DHEFlask : DHMonoBehaviour
	{
		public Color particleColour;
	}
}
