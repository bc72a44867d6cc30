/*
 * Each frame copies the world position and rotation of the assigned target Transform onto this
 * object, and does nothing while no target is assigned.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEFollowing : DHMonoBehaviour
    {
        [TargetType(typeof(Transform))]
		public RComponent followGameObject;

        void Start()
        {

        }
        void Update()
        {

            if (followGameObject.IsAssigned())
            {
                transform.position = followGameObject.GetTarget<Transform>().position;
                transform.rotation = followGameObject.GetTarget<Transform>().rotation;
            }
        }
    }    
}
