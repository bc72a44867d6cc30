/*
 * Spawns pooled draggable objects when this object is pressed or when one of the public Generate
 * methods is called. Awake collects the pool's children and, if no IDs are configured, fills
 * prefabsToSpawn from them. Start hides the pool and hooks up the click event and an optional
 * socket on this object. Every spawn goes through GeneratePrefab, which takes the first or a
 * random available item, moves it under spawnTarget, optionally puts it in a socket or under the
 * pointer, and counts down itemsLeft. Clicks are throttled by a random delay stored in oldTime.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Dollhouse.Core
{
    public class DHClickSpawner : DHSpawnerBase
    {
        /// <summary>
        /// Should the item spawned be selected randomly?
        /// </summary>
        public bool randomItem;

        /// <summary>
        /// Bounds in seconds for the random delay between click spawns; Start lowers the start
        /// value to the end value when it is larger.
        /// </summary>
        public float TimeBetweenSpawnsStart;
        public float TimeBetweenSpawnsEnd = 1f;

        [Tooltip("Transform in wich the objects should be spawned.")]
        public Transform spawnTarget;
        /// <summary>
        /// Do not spawn until the old object get's destroyed, if true
        /// </summary>
        public bool spawnAfterOldDestroyed;

        public SpriteLayer layer;
        public int sortOrder;

        /// <summary>
        /// Time.time before which clicks are ignored; it is set only after a successful spawn.
        /// </summary>
        float oldTime;

        /// <summary>
        /// Should the item be placed in the pointer on spawn?
        /// </summary>
        public bool generateInPointer;

        /// <summary>
        /// Holds the identifier of the last spawned item; Start sets it to the first configured ID
        /// while it is still -1.
        /// </summary>
        [HideInInspector]
        public int lastSpawned = -1;

        /// <summary>
        /// How many items are left to spawn. -1 means infinity.
        /// Use this on a starting point.
        /// </summary>
        public short itemsLeft = -1;

        DHClickableObject clickableObject;

        /// <summary>
        /// Socket found on this object in Start; items dropped into it are destroyed, and only
        /// items whose ID is in prefabsToSpawn are accepted.
        /// </summary>
        DHSocket placeBackSocket;

        DHDraggableObject spawnedDraggable;

        /// <summary>
        /// The pool's childrens.
        /// </summary>
        List<Transform> poolChildrens;

        /// <summary>
        /// Uses the first child as the pool when none is assigned, and throws if there is no child.
        /// When prefabsToSpawn is empty, it is filled with the IDs of the pool's children in child
        /// order, so a pool with three children gives three IDs.
        /// </summary>
        List<Transform> SetupPooling()
        {
            if (poolTransform == null)
            {
                if (transform.childCount > 0)
                {
                    poolTransform = transform.GetChild(0);
                }
                else
                    throw new MissingComponentException("prefabsTransform could not be auttomaticaly assigned");
            }

            if (poolTransform != null)
            {
                if (prefabsToSpawn == null || prefabsToSpawn.Length == 0)
                {
                    int childCount = poolTransform.childCount;
                    prefabsToSpawn = new int[childCount];
                    for (int i = 0; i < childCount; i++)
                    {
                        prefabsToSpawn[i] = DHUtilities.GetIdentifier(poolTransform.GetChild(i)).ID;
                    }
                }

                // The list is a snapshot of the pool's children at Awake time.
                List<Transform> pool = new List<Transform>();

                int c = poolTransform.childCount;
                for (int i = 0; i < c; i++)
                {
                    pool.Add(poolTransform.GetChild(i));
                }
                return pool;
            }
            else
                throw new MissingComponentException("prefabsTransform was not assigned and could not be auttomaticaly assigned");
        }

        protected override void Awake()
        {
            // With no target set, items are parented to this object, and GeneratePrefab then skips
            // the socket handling.
            if (spawnTarget == null) spawnTarget = transform;

            base.Awake();
            this.Fill(ref clickableObject);
            poolChildrens = SetupPooling();
        }


        void Start()
        {
            if (clickableObject != null)
            {
                clickableObject.OnPointerDown += OnPointerDown;

            }

            // prefabsToSpawn can be empty here only when the pool has no children, because
            // SetupPooling fills it otherwise.
            if (prefabsToSpawn != null && prefabsToSpawn.Length == 0)
            {
                Debug.LogError("There are no items to pool from!");
            }
            else if (lastSpawned == -1)
            {
                lastSpawned = prefabsToSpawn[0];
            }

            if (TimeBetweenSpawnsStart > TimeBetweenSpawnsEnd)
                TimeBetweenSpawnsStart = TimeBetweenSpawnsEnd;

            //deactivating pool childrens for now, they are staying inactive until drop in socket
            poolTransform.gameObject.SetActive(false);
            if (poolChildrens != null)
            {
                foreach (Transform child in poolChildrens)
                {
                    child.gameObject.SetActive(false);
                }

                if (this.Fill(ref placeBackSocket))
                {
                    placeBackSocket.draggableIgnoreInterogations += IgnoreDraggable;
                    placeBackSocket.OnReceivedObject += DraggableReceived;
                }
            }

        }

        private void DraggableReceived(object sender, DHDraggableObject draggable)
        {
            draggable.DestroyMe();

        }

        /// <summary>
        /// Draggable to be ignored by the socket. Only draggables inside the spawn's pool can be sent to the pool.
        /// </summary>
        /// <returns><c>true</c>, if draggable was ignored, <c>false</c> otherwise.</returns>
        /// <param name="draggable">Draggable.</param>
        /// <param name="pos">Position.</param>
        bool IgnoreDraggable(DHDraggableObject draggable, Vector2 pos)
        {
            int draggableID = DHUtilities.GetIdentifier((Component)draggable).ID;
            // Returning false tells the socket not to ignore the draggable; any ID outside
            // prefabsToSpawn is ignored.
            for (int i = prefabsToSpawn.Length, c = 0; c < i; c++)
            {
                if (prefabsToSpawn[c] == draggableID)
                    return false;
            }
            return true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (clickableObject != null)
            {
                clickableObject.OnPointerDown -= OnPointerDown;
            }
        }

        /// <summary>
        /// Returns false without side effects when no pooled item is available or itemsLeft is
        /// zero; an itemsLeft of -1 never reaches zero and so means unlimited.
        /// </summary>
        protected override bool GeneratePrefab(Vector2 position)
        {
            List<GameObject> avail = null;
            int availCount = GetAvailItems(ref avail);
            if (availCount == 0 || itemsLeft == 0)
                return false;

            spawnedDraggable = null;
            if (randomItem)
            {
                // lastSpawned briefly holds a list index here, and is overwritten with the chosen
                // item's identifier below.
                lastSpawned = UnityEngine.Random.Range(0, avail.Count);
            }
            else
            {
                lastSpawned = 0;
            }

            spawnedDraggable = avail[lastSpawned].GetComponent<DHDraggableObject>();

            lastSpawned = DHUtilities.GetIdentifier((Component)spawnedDraggable).ID;
            spawnedDraggable.gameObject.SetActive(true);

            spawnedDraggable.transform.SetParent(spawnTarget);
            spawnedDraggable.LocalPosition = Vector2.zero;
            spawnedDraggable.LocalPositionZ = 0;

            spawnedDraggable.Physics.Kinematic = true;

            //if I'm spawning in a socket, I must fill it and apply a proper tag to me, otherwise it will not send me back or accept me if I'm dropped.
            if (spawnTarget != transform)
            {
                // Receive is called only when the item carries a tag matching the socket's tag;
                // otherwise the item stays parented to the target without being received.
                DHSocket socket = spawnTarget.GetComponent<DHSocket>();
                if (socket != null)
                {

                    DHSocketTag socketTag = spawnedDraggable.ContainsSocketTag(socket.socketTag);
                    if (socketTag != null)
                        socket.Receive(spawnedDraggable, socketTag);
                    else
                        Debug.Log(spawnTarget + " can not go in this socket because it dosen't have " + socket.socketTag.name);
                }
            }

            // Sorting is set from layer and sortOrder only when no DHSprites component is found on
            // this object or a parent.
            if (GetComponentInParent<DHSprites>() == null)
                spawnedDraggable.UpdateSorting(sortOrder, layer);

            if (generateInPointer)
            {
                spawnedDraggable.IgnoreThisTap();
                ManagerSingleton<DHCameraManager>.Instance.SetDraggable(clickableObject, spawnedDraggable, position);

            }
            // For example, an itemsLeft of 2 becomes 1 and then 0, after which GeneratePrefab
            // refuses to spawn; -1 is left unchanged.
            if (itemsLeft > 0)
                itemsLeft--;

            // Accounts for the item just taken out of the available ones.
            AvailItemsCount = availCount - 1;
            CallOnDraggableSpawned(spawnedDraggable);

            return true;
        }

        void OnPointerDown(object sender, Vector2 position)
        {
            if (Time.time < oldTime)
            {
                return;
            }
            // With spawnAfterOldDestroyed set, a click is ignored while the pool manager returns
            // null for the last spawned identifier.
            if (spawnAfterOldDestroyed)
            {
                if (ManagerSingleton<DHPoolManager>.Instance.GetObject(lastSpawned) == null)
                {
                    return;
                }
            }

            if (GeneratePrefab(position))
            {
                // For example, with bounds of 0.5 and 2, the next click is accepted between 0.5
                // and 2 seconds from now.
                oldTime = Time.time + UnityEngine.Random.Range(TimeBetweenSpawnsStart, TimeBetweenSpawnsEnd);
            }

        }


        public bool GenerateNewItem()
        {
            return GeneratePrefab(transform.position);
        }
        public bool GenerateNewItemOffseted(float offsetX, float offsetY)
        {
            return GeneratePrefab(transform.position + new Vector3(offsetX, offsetY));
        }

        public bool GenerateNewItemOffsetedAndDrop(float offsetX, float offsetY)
        {
            // generateInPointer is switched off for this one call so the item is not handed to the
            // pointer, and it is restored before BeginDrop is called on the item.
            bool genInPointer = generateInPointer;
            generateInPointer = false;
            bool hasSpawned = GeneratePrefab(transform.position + new Vector3(offsetX, offsetY));
            generateInPointer = genInPointer;
            if (hasSpawned)
            {
                spawnedDraggable.BeginDrop();
            }
            return hasSpawned;
        }


        /// <summary>
        /// An unlimited count of -1 is left unchanged. Otherwise the bonus is added and any result
        /// below -1 is raised to -1, so an itemsLeft of 2 with a bonus of -5 gives -3, which
        /// becomes -1 and counts as unlimited.
        /// </summary>
        public void Refill(short bonus)
        {
            if (itemsLeft == -1) return;
            itemsLeft += bonus;
            if (itemsLeft < -1) itemsLeft = -1;
        }

    }
}
