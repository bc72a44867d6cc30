using System;
using System.Collections;
using UnityEngine;

namespace Dollhouse.Core
{
	/// <summary>
	/// for now this class only supports position animation
	/// to be used, add this component to a object, then adjust the parameters
	/// and press start.
	/// when the animation ends the script will be destroyed.
	/// </summary>
	public class DHAnimate : DHMonoBehaviour
	{
		public Vector2 targetPositon2D = Vector2.zero;
		public float positionMoveSpeed;

		private Coroutine positionAnimate;

		private void Start()
		{
			if (this.positionAnimate == null)
			{
				if (this.targetPositon2D == Vector2.zero || this.positionMoveSpeed == 0 || (Vector2.Distance(this.WorldPosition, targetPositon2D) < 0.15f))
				{					
					Destroy(this);
					return;
				}
				this.PositionAnimate(this.targetPositon2D, this.positionMoveSpeed, null);
			}
		}

		public void PositionAnimate(Vector2 targetPositon2D, float positionMoveSpeed, Action end)
		{

			if (this.positionAnimate != null)
			{
				StopCoroutine(this.positionAnimate);
			}

			this.targetPositon2D = targetPositon2D;
			this.positionMoveSpeed = positionMoveSpeed;
			this.positionAnimate = StartCoroutine(this.YPositionAnimate(targetPositon2D, positionMoveSpeed, end));
		}

		private IEnumerator YPositionAnimate(Vector2 targetPositon2D, float positionMoveSpeed, Action end)
		{
			while (Vector2.Distance(WorldPosition, targetPositon2D) >= 0.15f)
			{
				transform.position = Vector3.MoveTowards(this.transform.position, new Vector3(targetPositon2D.x, targetPositon2D.y, this.transform.position.z), positionMoveSpeed);
				yield return null;
			}
			if (end != null) end();
			Destroy(this);
		}
	}
}
