/*
 * Declares an RComponent subclass that holds a food sprite, a general consuming-sound value and
 * two lists of silverware cutlery types, declared together in a single statement.
 */
using UnityEngine;
using System.Collections.Generic;
using Dollhouse.Core;
using Daikon.Core;

namespace Dollhouse.Extensions
{
	public class DHEFoodItemNoSprite : RComponent
	{
        public Sprite foodSprite;
		public DHSoundManager.GeneralConsumingSound generalConsumeSound;

		public List<DHESilverware.CulteryType> canTakeFoodWith,
		                            canTakeWith; 

	}
}
