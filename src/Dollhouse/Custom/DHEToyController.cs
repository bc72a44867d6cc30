/*
 * Declares four public references, named by direction, each marked with a TargetType of
 * DHClickableObject; Start waits one frame and does nothing else.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom
{
	public class DHEToyController: DHMonoBehaviour
	{
		[TargetType(typeof(DHClickableObject))]
		public RComponent up;
		[TargetType(typeof(DHClickableObject))]
		public RComponent down;
		[TargetType(typeof(DHClickableObject))]
		public RComponent left;
		[TargetType(typeof(DHClickableObject))]
		public RComponent right;


		IEnumerator Start()
		{
			yield return null;
		}
	}
}
