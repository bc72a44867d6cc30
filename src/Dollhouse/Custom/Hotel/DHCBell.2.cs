/*
 * Declares an RComponent subclass whose only added member is one audio clip field.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Dollhouse.Core;
using Daikon.Core;

namespace Dollhouse.Custom.Hotel
{
	public class DHCBell : RComponent 
	{
		public AudioClip bellSound;
	}
}
