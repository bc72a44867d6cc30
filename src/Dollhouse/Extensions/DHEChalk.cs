/*
 * Registers this chalk with its blackboard. On Start it records itself and its local position in
 * its chalk entry, and a click on its child clickable makes that entry the board's main chalk.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Extensions
{
	public class DHEChalk : DHInteractive 
	{
		public DHEBlackboard board;
		public DHEBlackboard.Chalk chalk;
		private SpriteRenderer sprite;
		private DHClickableObject click;
		
		public SpriteRenderer Sprite
		{
			get{
				return sprite;
			}
		}

		void Start()
		{
			chalk.obj = this;
			chalk.ogPos = gameObject.transform.localPosition;
			sprite = GetComponentInChildren<SpriteRenderer>();
			click = GetComponentInChildren<DHClickableObject>();
			click.OnPointerUp += HandleClick;
		}
		
		void HandleClick (object sender, Vector2 position)
		{
			board.mainChalk = chalk;
		}
		
		protected override void OnPointerUp(object sender, Vector2 position)
		{
		}
		protected override void OnPointerDown(object sender, Vector2 postition)
		{
		}
	}
}
