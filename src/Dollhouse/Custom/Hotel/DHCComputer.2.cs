/*
 * Declares an RComponent subclass that holds screen state: a current screen index, a renderer, an
 * array of sprites, a keyboard clickable and a click counter.
 */
using UnityEngine;
using Dollhouse.Core;
using Daikon.Core;

namespace Dollhouse.Custom.Hotel
{
	public class DHCComputer : RComponent
	{
		public int curScreen;
        public SpriteRenderer screen;
        public Sprite[] screens;
        public DHClickableObject keyboard;
		public int numClick;
	}
}
