using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Core
{
    [Serializable]
    [FastSerializer.IgnoreFastSerialize]
    public abstract class DHMonoBehaviour : MonoBehaviour
    {
        #region Delegates
        public delegate void Delegate(object sender);
        public delegate void DelegateObject(object sender, DHMonoBehaviour target);
        public delegate void DelegateSocket(object sender, DHSocket socket);
        public delegate void DelegatePosition(object sender, Vector2 position);
        public delegate void DelegateDraggable(object sender, DHDraggableObject draggable);
        public delegate void DelegateHovering(object sender, DHHovering hover);
        public delegate void DelegatePositionedDraggable(object sender, DHDraggableObject draggable, Vector2 position);
        public delegate void DelegateCollider(object sender, Collider2D collision);
        public delegate void DelegateCollision(object sender, Collision2D collision);
        #endregion Delegates

        #region Events
        public event Delegate OnDestroyEvent;
        #endregion Events

        #region Attributs

        /// <summary>
        /// Return if the gameObject attach is active or not.
        /// </summary>
        [FastSerializer.IgnoreFastSerialize]
        public bool Active
        {
            get
            {
                return gameObject.activeSelf;
            }
            set
            {
                gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// Get or Set the local position on two axis.
        /// </summary>
        [FastSerializer.IgnoreFastSerialize]
        public Vector2 LocalPosition
        {
            get { return new Vector2(LocalPositionX, LocalPositionY); }
            set { transform.localPosition = new Vector3(value.x, value.y, LocalPositionZ); }
        }

        /// <summary>
        /// Get or Set the local position on the X axis.
        /// </summary>
        [FastSerializer.IgnoreFastSerialize]
        public float LocalPositionX
        {
            get { return transform.localPosition.x; }
            set { transform.localPosition = new Vector3(value, LocalPositionY, LocalPositionZ); }
        }

        /// <summary>
        /// Get or Set the local position on the Y axis.
        /// </summary>
        [FastSerializer.IgnoreFastSerialize]
        public float LocalPositionY
        {
            get { return transform.localPosition.y; }
            set { transform.localPosition = new Vector3(LocalPositionX, value, LocalPositionZ); }
        }

        /// <summary>
        /// Get or Set the local position on the Z axis.
        /// Generaly don't use this value.
        /// </summary>
        [FastSerializer.IgnoreFastSerialize]
        public float LocalPositionZ
        {
            get { return transform.localPosition.z; }
            set { transform.localPosition = new Vector3(LocalPositionX, LocalPositionY, value); }
        }

        /// <summary>
        /// Get with Vector3 the world position even on Z axis.
        /// </summary>
        public Vector3 WorldPosition3 { get { return transform.position; } }


        /// <summary>
        /// Get with Vector3 the local position even on Z axis.
        /// </summary>
        public Vector3 LocalPosition3 { get { return transform.localPosition; } }


        /// <summary>
        /// Get or Set the world position on two axis.
        /// </summary>
        [FastSerializer.IgnoreFastSerialize]
        public Vector2 WorldPosition
        {
            get { return new Vector2(WorldPositionX, WorldPositionY); }
            set
            {
                if (!Single.IsNaN(value.x) && !Single.IsNaN(value.y))
                {
                    transform.position = new Vector3(value.x, value.y, WorldPositionZ);
                }
            }
        }

        /// <summary>
        /// Get or Set the world position on the X axis.
        /// </summary>
        [FastSerializer.IgnoreFastSerialize]
        public float WorldPositionX
        {
            get { return transform.position.x; }
            set { transform.position = new Vector3(value, WorldPositionY, WorldPositionZ); }
        }

        /// <summary>
        /// Get the local position value at the X axis in the world space.
        /// </summary>
        public float LocalToWorldX { get { return transform.TransformPoint(transform.localPosition).x; } }

        /// <summary>
        /// Get the local position value at the Y axis in the world space.
        /// </summary>
        public float LocalToWorldY { get { return transform.TransformPoint(transform.localPosition).y; } }

        /// <summary>
        /// Get the world position value at the X axis in the local space.
        /// </summary>
        public float WorldToLocalX { get { return transform.parent != null ? transform.parent.InverseTransformPoint(transform.position).x : transform.position.x; } }

        /// <summary>
        /// Get the world position value at the Y axis in the local space.
        /// </summary>
        public float WorldToLocalY { get { return transform.parent != null ? transform.parent.InverseTransformPoint(transform.position).y : transform.position.y; } }

        /// <summary>
        /// Get or Set the world position on the Y axis.
        /// </summary>
        [FastSerializer.IgnoreFastSerialize]
        public float WorldPositionY
        {
            get { return transform.position.y; }
            set { transform.position = new Vector3(transform.position.x, value, transform.position.z); }
        }

        /// <summary>
        /// Get or Set the world position on the Z axis.
        /// Generaly don't use it.
        /// </summary>
        [FastSerializer.IgnoreFastSerialize]
        public float WorldPositionZ
        {
            get { return transform.position.z; }
            set { transform.position = new Vector3(transform.position.x, transform.position.y, value); }
        }


        /// <summary>
        /// Get or Set the object's rotation.
        /// </summary>
        [FastSerializer.IgnoreFastSerialize]
        public float LocalRotation
        {
            get { return transform.localEulerAngles.z; }
            set { transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, value); }
        }

        /// <summary>
        /// Get or Set the object's rotation with the y axe.
        /// </summary>
        [FastSerializer.IgnoreFastSerialize]
        public float MirrorAngle
        {
            get { return transform.localEulerAngles.y; }
            set { transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, value, transform.localEulerAngles.z); }
        }

        /// <summary>
        /// Get or Set the rotation in the world space.
        /// </summary>
        [FastSerializer.IgnoreFastSerialize]
        public float WorldRotation
        {
            get { return transform.eulerAngles.z; }
            set { transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, value); }
        }

        /// <summary>
        /// Get or Set the scale of the object.
        /// </summary>
        [FastSerializer.IgnoreFastSerialize]
        public Vector2 Scale
        {
            get
            {
                Vector3 scale = transform.localScale;
                return new Vector2(scale.x, transform.localScale.y);
            }
            set { transform.localScale = new Vector3(value.x, value.y, transform.localScale.z); }
        }

        /// <summary>
        /// Get the number of children that the object have.
        /// </summary>
        public int NumOfChilds { get { return transform.childCount; } }
        #endregion Attributs

        #region Functions
        /// <summary>
        /// Get a component of the local object and fill it if found.
        /// </summary>
        /// <typeparam name="T">Type of the component.</typeparam>
        /// <param name="te">Variable to fill with the component if found.</param>
        /// <returns>True if the component is found.</returns>
        public bool Fill<T>(ref T te)
        {
            te = gameObject.GetComponent<T>();
            if (te == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get a component in the local children.
        /// </summary>
        /// <typeparam name="T">Type of the component.</typeparam>
        /// <param name="te">Variable to fill with the component if found.</param>
        /// <returns>True if the component is found.</returns>
        public bool FillFromCildren<T>(ref T te)
        {
            te = gameObject.GetComponentInChildren<T>();
            if (te == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get a component in the local parent.
        /// </summary>
        /// <typeparam name="T">Type of the component.</typeparam>
        /// <param name="te">Variable to fill with the component if found.</param>
        /// <returns>True if the component is found.</returns>
        public bool FillFromParent<T>(ref T te)
        {
            te = gameObject.GetComponentInParent<T>();
            if (te == null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Rotate the object relative to a pivot with an angle.
        /// </summary>
        /// <param name="pivot">Pivot of the rotation in world space.</param>
        /// <param name="angle">Angle of the rotation in degrees.</param>
        public void RotateAround(Vector2 pivot, float angle)
        {
            float truc = angle - LocalRotation;
            transform.RotateAround(new Vector3(pivot.x, pivot.y, WorldPositionZ), new Vector3(0, 0, 1), truc);
        }

        /// <summary>
        /// Convert a world Position into the local space.
        /// </summary>
        /// <param name="pos">The world Position to convert.</param>
        /// <returns>The converted position in the local space.</returns>
        public Vector2 WorldToLocal(Vector2 pos)
        {
            return transform.InverseTransformPoint((Vector3)pos);
        }

        /// <summary>
        /// Set if the collider (And attach components) is simulated or not.
        /// </summary>
        /// <param name="en">Simulated or not.</param>
        public void SetCollider(bool en = false)
        {
            DHUtilities.ComponentSetActive<Collider2D>((Component)this, en);
        }

        /// <summary>
        /// Destroy the object and give it back to the pool.
        /// </summary>
        public void DestroyMe()
        {
            if (this is DHDraggableObject)
            {
                DHDraggableObject draggable = this as DHDraggableObject;
                draggable.Physics.Simulated = true;
                draggable.Physics.SupportCollider.enabled = true;
                draggable.Physics.DraggableCollider.enabled = true;
                if (draggable.HaveASocketParent())
                {
                    draggable.CurrentSocketParent.Remove(draggable);
                }
            }
            DHUtilities.FreeTransform(transform);
            transform.localScale = Vector3.one;
            if (OnDestroyEvent != null)
            {
                OnDestroyEvent.Invoke(this);
            }
            ManagerSingleton<DHPoolManager>.Instance.DestroyGameObject(this);
        }
        #endregion Functions

        #region Operators
        public static implicit operator GameObject(DHMonoBehaviour behaviour) { return behaviour.gameObject; }
        public static implicit operator Transform(DHMonoBehaviour behaviour) { return behaviour.transform; }
        public static explicit operator DHIdentifier(DHMonoBehaviour behaviour) { return DHUtilities.GetIdentifier((Component)behaviour); }
        public static explicit operator int(DHMonoBehaviour behaviour)
        {
            DHIdentifier identifier = null;
            if (DHUtilities.GetIdentifier((Component)behaviour, out identifier))
            {
                return identifier.ID;
            }
            else { return 0; }
        }
        #endregion Operators
    }
}
