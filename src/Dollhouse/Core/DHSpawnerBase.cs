using System.Collections.Generic;
using FastSerializer;
using UnityEngine;

namespace Dollhouse.Core
{
    /// <summary>
    /// Base class for spawners.
    /// </summary>
    [IgnoreFastSerialize()]
    public abstract class DHSpawnerBase : DHMonoBehaviour
    {
        #region Public Member Variables

        /// <summary>
        /// The pool of objects to be used.
        /// </summary>
        [Tooltip("The pool of objects to be used.")]
        public Transform poolTransform;

        /// <summary>
        /// Array of indexes for the prefabs to be spawned - this is NOT serialized,
        /// and must be defined by classes that extend this one.
        /// </summary>
        [HideInInspector]
        public int[] prefabsToSpawn;

        #endregion

        #region Protected Virtual Member Functions

        /// <summary>
        /// Call the execution of the spawn object from the Spawn Logic
        /// and store which type of object was spawned.
        /// </summary>
        /// <param name="position">Position.</param>
        protected abstract bool GeneratePrefab(Vector2 position);

        #endregion

        #region Events

        /// <summary>
        /// Occurs when on draggable spawned.
        /// </summary>
        public event DelegateDraggable OnDraggableSpawned;

        /// <summary>
        /// Occurs when on draggable added.
        /// </summary>
        public event DelegateObject OnDraggableAdded;

        /// <summary>
        /// Occurs when this spawner ran out of items.
        /// </summary>
        public event Delegate OnRanOutOfItems;

        /// <summary>
        /// Occurs when this spawner have items again.
        /// </summary>
        public event Delegate OnHaveItemsAgain;

        #endregion

        #region Properties

        private int availItemsCount = -1;

        /// <summary>
        /// Gets the number of available items to be spawned by this spawner,
        /// count the items on the prefabs to spawn array.
        /// </summary>
        public int AvailItemsCount {
            get {
                if (availItemsCount == -1) {
                    List<GameObject> avail = null;
                    availItemsCount = GetAvailItems(ref avail);
                }
                return availItemsCount;
            }
            protected set {
                if (this.availItemsCount == 0 && value > 0) {
                    CallOnHaveItemsAgain();
                }

                if (this.availItemsCount != 0 && value == 0) {
                    CallOnRanOutOfItems();
                }

                this.availItemsCount = value;
            }
        }

        #endregion

        #region MonoBehavior Methods

        /// <summary>
        /// Awake this object.
        /// </summary>
        protected virtual void Awake()
        {
            DHSharing.Instance.StartListenLoadObjectFromRestore(HandleCreatedObject);
            ManagerSingleton<DHPoolManager>.Instance.StartListenToDestroy(HandleDestroyObject);
        }

        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        protected virtual void OnDestroy()
        {
            DHSharing.Instance.StopListenLoadObjectFromRestore(HandleCreatedObject);
            ManagerSingleton<DHPoolManager>.Instance.StopListenToDestroy(HandleDestroyObject);
        }

        #endregion

        #region Public Member Functions

        /// <summary>
        /// Gets the list of objects that this spawner can generate.
        /// </summary>
        /// <returns>The number of available items in the pool.</returns>
        /// <param name="array">The array of gameObjects with the spawnable objects..</param>
        public int GetAvailItems(ref List<GameObject> array)
        {
            array = ManagerSingleton<DHPoolManager>.Instance.GetObjectsFromList(prefabsToSpawn, 0, null);
            return array.Count;
        }

        /// <summary>
        /// Update the number of available items.
        /// </summary>
        public void ForceUpdateAvailItemsCount()
        {
            List<GameObject> avail = null;
            AvailItemsCount = GetAvailItems(ref avail);
        }

        #endregion

        #region Protected Member Functions

        /// <summary>
        /// Calls the on draggable spawned.
        /// </summary>
        /// <param name="draggable">Created draggable.</param>
        protected void CallOnDraggableSpawned(DHDraggableObject draggable)
        {
            if (OnDraggableSpawned != null)
            {
                OnDraggableSpawned(this, draggable);
            }
        }

        /// <summary>
        /// Calls the on ran out of items.
        /// </summary>
        protected void CallOnRanOutOfItems()
        {
            if (OnRanOutOfItems != null)
            {
                OnRanOutOfItems(this);
            }
        }

        /// <summary>
        /// Calls the on have items again.
        /// </summary>
        protected void CallOnHaveItemsAgain()
        {
            if (OnHaveItemsAgain != null)
            {
                OnHaveItemsAgain(this);
            }
        }

        #endregion

        #region Private Member Functions

        private void HandleCreatedObject(DHShareItem shareItem)
        {
            //check if the objectID that was shared is one of the reserved for spawning this object
            int max = prefabsToSpawn.Length;
            for (int i = 0; i < max; i++)
            {
                if (prefabsToSpawn[i] != shareItem.shareInformations.objectID)
                {
                    continue;
                }

                DHDraggableObject draggable = shareItem.GetComponent<DHDraggableObject>();
                if (draggable != null)
                {
                    draggable.Physics.Simulated = true;
                    draggable.Physics.SupportCollider.enabled = true;
                    draggable.Physics.DraggableCollider.enabled = true;
                }

                shareItem.transform.SetParent(poolTransform);
                AvailItemsCount++;

                shareItem.gameObject.SetActive(true);

                if (OnDraggableAdded != null) {
                	OnDraggableAdded(this, shareItem);
                }

                if (draggable != null)
                {
                    if (shareItem.gameObject.activeInHierarchy)
                    {
                        draggable.ResetToInitialPosition();
                    }
                }
                else
                {
                    shareItem.gameObject.SetActive(false);
                }

                break;
            }
        }

        private void HandleDestroyObject(DHMonoBehaviour obj)
        {
            DHIdentifier shareItem = DHUtilities.GetIdentifier((Component)obj);
            if (shareItem != null)
            {
                int max = prefabsToSpawn.Length;
                for (int i = 0; i < max; i++)
                {
                    if (prefabsToSpawn[i] != shareItem.ID)
                    {
                        continue;
                    }

                    DHDraggableObject draggable = obj.GetComponent<DHDraggableObject>();
                    if (draggable != null)
                    {
                        draggable.Physics.Simulated = true;
                        draggable.Physics.SupportCollider.enabled = true;
                        draggable.Physics.DraggableCollider.enabled = true;
                    }

                    obj.transform.SetParent(poolTransform);
                    AvailItemsCount++;

                    if (OnDraggableAdded != null) {
                    	OnDraggableAdded(this, obj);
                    }

                    obj.gameObject.SetActive(false);


                    break;
                }
            }
            else
            {
                Debug.Log("Could not find identifier on ", obj);
            }
        }

        #endregion
    }
}
