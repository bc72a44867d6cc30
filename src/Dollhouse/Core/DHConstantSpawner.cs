using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Core
{


    public class DHConstantSpawner : DHSpawnerBase
    {
		/// <summary>
		/// The hang time. Kept long because the SpawnLoop will check for ObjectDelete in PoolManager, which will happen way before the object fades out
		/// and the boolean gets balanced.
		/// </summary>
        const float HangTime = 120;

        [Tooltip("Transform in wich the objects should be spawned.")]
        public Transform[] spawnTargets;

        public bool randomSpawnTarget;

        /// <summary>
        /// Should the item spawned be selected randomly?
        /// </summary>
        public bool randomItem;

        public float TimeBetweenSpawnsStart;
        public float TimeBetweenSpawnsEnd;

        [HideInInspector]
        public int lastSpawnIndex;
        /// <summary>
        /// Do not spawn until the old object get's destroyed, if true
        /// </summary>
        public bool spawnAfterOldDestroyed;

        public SpriteLayer layer;
        public int sortOrder;

		/// <summary>
		/// The spawning loop coroutine. This is done this way in order to better handle the OnEnable and 
		/// on Awake call order.
		/// </summary>
        Coroutine loop;

        /// <summary>
        /// The pool's childrens.
        /// </summary>
        List<Transform> poolChildrens;

        [HideInInspector]
        public int lastSpawned = -1;

        List<Transform> SetupPooling()
        {
            if (poolTransform == null)
            {
                if (transform.childCount > 0)
                {
                    poolTransform = transform.GetChild(0);
                }
                else
                    throw new UnassignedReferenceException("prefabsTransform could not be auttomaticaly assigned");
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

                int count = poolTransform.childCount;
                if (count > 1 && spawnAfterOldDestroyed)
                {
                    throw new UnityException(this + " Why do i have more childrens in pool if spawnAfterOldDestroyed is set to true?");
                }

                List<Transform> pool = new List<Transform>();

                for (int i = 0; i < count; i++)
                {
                    pool.Add(poolTransform.GetChild(i));
                }
                return pool;
            }
            else
                throw new UnassignedReferenceException("prefabsTransform was not assigned and could not be auttomaticaly assigned");
        }

        protected override void Awake()
        {
            base.Awake();
            poolChildrens = SetupPooling();
            DHSharing.Instance.onBeforeSave += OnBeforeSave;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DHSharing.Instance.onBeforeSave -= OnBeforeSave;
        }



        IEnumerator Start()
        {
            List<GameObject> availObjects = ManagerSingleton<DHPoolManager>.Instance.GetObjectsFromChild(prefabsToSpawn, poolTransform, 0);
            if (spawnTargets == null || spawnTargets.Length == 0)
            {
                Debug.LogError("You must define a spawn target!");
                yield break;
            }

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

            //deactivating pool childrens for now, they will be activated when a spawn target (socket) is available
            poolTransform.gameObject.SetActive(false);
            if (poolChildrens != null)
            {
                foreach (Transform child in poolChildrens)
                {
                    child.gameObject.SetActive(false);
                }
            }

			started = true;
			yield return null;
            OnEnable();
        }

		//This boolean helps to make Awake/OnEnable not launch before the object were added to spawnersList
		private bool started = false;
        void OnEnable()
        {
            if (started)
            {
                if (ManagerSingleton<DHPoolManager>.Instance != null)
                {
                    List<GameObject> availObjects = ManagerSingleton<DHPoolManager>.Instance.GetObjectsFromChild(prefabsToSpawn, poolTransform, 0);
                    while (GetSpawnTarget() != null && availObjects.Count > 0) // Because one of the spawn conditions include AVAILABLE ITEMS  - and availObjects indicate if there are items to be drawn
                    {
                        bool genPref = GeneratePrefab(transform.position);
                        if (!genPref)
                            break;
                    }
                }

                if (loop != null)
                    StopCoroutine(loop);
                loop = StartCoroutine(SpawnLoop());
            }
        }

        Transform GetSpawnTarget()
        {
            if (randomSpawnTarget)
            {
				
                //pick one randomly
                List<Transform> validSpawnTargets = new List<Transform>();
                for (int i = 0; i < spawnTargets.Length; i++)
                {
                    if (spawnTargets[i].childCount == 0)
                    {
                        //add the spawn target (socket) to the list of valid targets if it doesn't have a draggable child
                        validSpawnTargets.Add(spawnTargets[i]);
                    }
                }

                //return null if there are no valid targets
                if (validSpawnTargets.Count == 0)
                    return null;

                //return a random valid target
                return validSpawnTargets[UnityEngine.Random.Range(0, validSpawnTargets.Count)];
            }
            else
            {
                //cicle through all items
                if (lastSpawnIndex == spawnTargets.Length)
                {
                    lastSpawnIndex = 0;
                }
                
                while (lastSpawnIndex < spawnTargets.Length)
                {
                    DHSocket socket = spawnTargets[lastSpawnIndex].GetComponent<DHSocket>();
                    if (socket == null)
                    {
                        if (spawnTargets[lastSpawnIndex].childCount > 0)
                            lastSpawnIndex++;
                        else
                            break;
                    }
                    else if (!socket.AcceptMultipleObjects && socket.Count >= socket.maxAcceptedItems)
                    {
                        lastSpawnIndex++; 
                    }
                    else
                    {
                        break;
                    }
                }
				
                //return null if there are no valid targets
                if (lastSpawnIndex >= spawnTargets.Length)
                    return null;

                //return valid target
                return spawnTargets[lastSpawnIndex];
            }
        }


        protected override bool GeneratePrefab(Vector2 position)
        {
            Transform placeTarget = GetSpawnTarget();
            if (placeTarget == null)
                return false;

            List<GameObject> availObjects = ManagerSingleton<DHPoolManager>.Instance.GetObjectsFromChild(prefabsToSpawn, poolTransform, randomItem ? 0 : 1);
            int availCount = availObjects.Count;
            if (availCount == 0)
            {
                availCount = GetAvailItems(ref availObjects);
            }

            if (availCount == 0)
                return false;

            if (!randomSpawnTarget)
                lastSpawnIndex = 0;

            //randomly select an object from the virtual pool (list of ids found in prefabsToSpawn property)
            DHDraggableObject spawnedDraggable = null;
            if (randomItem)
            {
                lastSpawned = UnityEngine.Random.Range(0, availObjects.Count);
            }
            else
            {
                lastSpawned = 0;
            }

            spawnedDraggable = availObjects[lastSpawned].GetComponent<DHDraggableObject>();

            lastSpawned = DHUtilities.GetIdentifier((Component)spawnedDraggable).ID;
            spawnedDraggable.gameObject.SetActive(true);

            spawnedDraggable.transform.SetParent(placeTarget);
            spawnedDraggable.Physics.Kinematic = true;
            spawnedDraggable.LocalPositionZ = 0;
            DHSocket socket = placeTarget.GetComponent<DHSocket>();
            if (socket != null)
            {
                //spawn draggable at it's initial position and then move it to the pool position. Trying to set the draggable's
                //localPosition right a way would cause it to be placed in it's initial position for a single frame.
                spawnedDraggable.WorldPosition = new Vector2(spawnedDraggable.startXPos, spawnedDraggable.startYPos);
                DHSocketTag socketTag = spawnedDraggable.ContainsSocketTag(socket.socketTag);
                if (socketTag != null)
                    socket.Receive(spawnedDraggable, socketTag);
                else
                    Debug.Log(placeTarget + " can not go in this socket because it dosen't have " + socket.socketTag.name);
            }
            else
            {
                spawnedDraggable.LocalPosition = Vector2.zero;
            }

            if (GetComponentInParent<DHSprites>() == null)
                spawnedDraggable.UpdateSorting(sortOrder, layer);

            AvailItemsCount = availCount - 1;
            CallOnDraggableSpawned(spawnedDraggable);


            //Popup animation, starting x scale with zero and going towards one. Or starting with 1.2 over 1
            if (!popupAnimations.ContainsKey(spawnedDraggable))
            {
                popupAnimations.Add(spawnedDraggable, StartCoroutine(PopupAnimation(spawnedDraggable)));
            }

            return true;
        }

        IEnumerator PopupAnimation(DHDraggableObject draggable)
        {
            Vector2 initialScale = Vector2.one;
            Vector2 targetScale = initialScale * 1.2f;


            draggable.Scale = Vector2.zero;
            float speed = 0f;
            while ((targetScale != draggable.Scale) && (!draggable.IsMoving))
            {
                draggable.Scale = Vector2.MoveTowards(draggable.Scale, targetScale, speed += Time.deltaTime);
                yield return null;
            }
            speed = 0f;
            while ((initialScale != draggable.Scale) && (!draggable.IsMoving))
            {
                draggable.Scale = Vector2.MoveTowards(draggable.Scale, initialScale, speed += Time.deltaTime);
                yield return null;
            }
            draggable.Scale = initialScale;
            popupAnimations.Remove(draggable);
        }

        static Dictionary<DHDraggableObject, Coroutine> popupAnimations = new Dictionary<DHDraggableObject, Coroutine>();

        void OnBeforeSave()
        {
            if (popupAnimations != null)
            {
                foreach (KeyValuePair<DHDraggableObject, Coroutine> pair in popupAnimations)
                {
                    pair.Key.ResetTransScaleAndRotationToDefault();
                }
                popupAnimations.Clear();
            }
        }

		private bool ShouldBreakWaiting()
		{
			return poolTransform.childCount != 0 && GetSpawnTarget() != null;
		}

        IEnumerator SpawnLoop()
        {
            while (ManagerSingleton<DHPoolManager>.Instance == null)
            {
                yield return new WaitForEndOfFrame();
            }


            while (spawnAfterOldDestroyed && (spawnTargets.Length == 1 && ManagerSingleton<DHPoolManager>.Instance.GetObject(lastSpawned) == null))
            {
				yield return new DHWaitForSeconds(HangTime, ShouldBreakWaiting);
            }



            List<GameObject> availObjects = ManagerSingleton<DHPoolManager>.Instance.GetObjectsFromChild(prefabsToSpawn, poolTransform, 1);


            while (availObjects.Count == 0)
            {

				yield return new DHWaitForSeconds(HangTime, ShouldBreakWaiting);

                availObjects = ManagerSingleton<DHPoolManager>.Instance.GetObjectsFromChild(prefabsToSpawn, poolTransform, 1);
                if (availObjects.Count == 0)
                {
                    availObjects = ManagerSingleton<DHPoolManager>.Instance.GetObjectsFromList(prefabsToSpawn, 1);
                }
            }


            yield return new WaitForSeconds(UnityEngine.Random.Range(TimeBetweenSpawnsStart, TimeBetweenSpawnsEnd));

            //return true when the prefab is sucessfully instantiated or false if there are no targets to instantiate
            bool prefInstanced = GeneratePrefab(transform.position);

            if (!prefInstanced)
            {
				yield return new DHWaitForSeconds(HangTime, ShouldBreakWaiting);
            }

            StartCoroutine(SpawnLoop());

        }



    }
}
