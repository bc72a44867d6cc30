/*
 * Pushes the object's Rigidbody2D with an impulse on each pointer press: torque when addTorque is
 * set, otherwise the force vector.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
	{
		public class DHEForceClick : DHInteractive
		{
			Rigidbody2D _rigid;

			[FastSerializer.IgnoreFastSerialize]
			public Rigidbody2D Rigid
			{
				// Looks the body up lazily and caches it; while none exists, each access searches
				// again and logs an error.
				get
				{
					if (_rigid == null)
						{
							_rigid = GetComponent <Rigidbody2D> ();

							if (_rigid == null)
								{
									Debug.LogError ("DHEForceClick: " + name + " has no Rigidbody2D");
								}
						}
					return _rigid;
				}
			}

			public bool addTorque;

			public float torque;

			public Vector2	force;

			protected override void OnPointerDown (object sender, Vector2 position)
			{
				base.OnPointerDown (sender, position);

				if (addTorque)
					{
						Rigid.AddTorque (torque, ForceMode2D.Impulse);
					}
				else
					{
						Rigid.AddForce (force, ForceMode2D.Impulse);
					}
			}
		}
	}
