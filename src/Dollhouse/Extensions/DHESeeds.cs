/*
 * Turns a draggable seed into a planting tool. While it is pressed, hidden preview plants appear
 * over every empty socket whose tag matches the container. Dropping it on such a socket plays a
 * tilt-and-pour animation that spawns the plant and then destroys the seed. Previews are built
 * once per kind (flower or bush) into static dictionaries keyed by socket and shared by all seed
 * instances; static flags record which kind is built and are cleared in OnDestroy so the next
 * MyInit rebuilds them. A save stops the coroutines or, during a pour, destroys the seed.
 */
namespace Dollhouse.Extensions
{
	using Dollhouse.Core;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class DHESeeds : DHInteractive
    {
        public AudioClip seedingSound;
        /// <summary>
        /// Allocated in MyInit, parented to this seed and played during the pour.
        /// </summary>
        DHAudioController seedingSoundController;
        public Sprite flower;
        public DHSocketTag container;
        public Material shaderMat;
        public GameObject plant;
        public DHEInstantiateParticleSystem seedParticle;
        public DHEInstantiateParticleSystem boomParticle;
        public AudioClip boomSound;
        /// <summary>
        /// Maps each matching socket to its preview flower plant, hidden until a seed is pressed;
        /// being static, every seed instance shows and hides the same previews.
        /// </summary>
        static Dictionary<DHSocket, GameObject> flowerDic;
        /// <summary>
        /// Set once the flower or bush previews are built, so only the first seed of each kind to
        /// run MyInit creates them.
        /// </summary>
        static bool hasBeenInitiatedFlowerDic, hasBeenInitiatedBushDic;
        static Dictionary<DHSocket, GameObject> bushDic;
        /// <summary>
        /// Guards creation of both dictionaries; OnDestroy clears it with the other flags, so the
        /// next MyInit allocates empty dictionaries.
        /// </summary>
        static bool initiateDic;

        public bool isBush;

        /// <summary>
        /// Flower previews registered by MyInit; OnPointerDown gives each the pressed seed's flower
        /// sprite and drops destroyed entries.
        /// </summary>
        public static List<DHESprout> sprouts = new List<DHESprout>();

        ///Click for remove sprout
        protected override void OnPointerUp(object sender, Vector2 position)
        {
            // Releasing hides every preview of this seed's kind; entries whose object was
            // destroyed compare equal to null under Unity's overloaded equality and are skipped.
            if (!isBush)
            {
                foreach (KeyValuePair<DHSocket, GameObject> sp in flowerDic)
                {
                    if (sp.Value == null)
                        continue;

                    sp.Value.SetActive(false);
                }
            }
            else
            {
                foreach (KeyValuePair<DHSocket, GameObject> sp in bushDic)
                {
                    if (sp.Value == null)
                        continue;

                    sp.Value.SetActive(false);
                }
            }
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            // Destroyed sprouts test false and are removed, and i-- re-checks index i because the
            // next element shifts into it. Example: with three entries and index 1 destroyed,
            // index 1 is removed and the former index 2 is checked at index 1.
            for (int i = 0; i < sprouts.Count; i++)
            {
                if (sprouts[i])
                    sprouts[i].SetFlowerSprites(flower);
                else
                {
                    sprouts.RemoveAt(i);
                    i--;
                }
            }

            // Both dictionaries are still null if no seed has run MyInit yet.
            if (flowerDic == null || bushDic == null)
                MyInit();

            DHSocket sock;
            foreach (Object obj in FindObjectsOfType(typeof(DHSocket)))
            {
                sock = (DHSocket)obj;
                // A socket counts as free when no active DHESprout sits under it, and only free
                // sockets show a preview.
                if (sock.socketTag.name == container.socketTag.name && sock && sock.GetComponentInChildren<DHESprout>() == null)
                {
                    if (!isBush)
                    {
                        // A socket that appeared after the previews were built has no entry and
                        // throws KeyNotFoundException; this is logged and that socket gets no
                        // preview.
                        try
                        {
                            flowerDic[sock].SetActive(true);
                            // Draws the preview one sorting step above the socket.
                            flowerDic[sock].GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = sock.SortingOrder + 1;
                        }
                        catch (KeyNotFoundException)
                        {
                            Debug.Log("Flower Socket not Found.");
                        }
                    }
                    else
                    {
                        try
                        {
                            bushDic[sock].SetActive(true);
                        }
                        catch (KeyNotFoundException)
                        {
                            Debug.Log("Bush Socket not Found.");
                        }
                    }
                }
            }

        }

        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            // Only a drop on a socket with the container's tag plants. Disabling the collider
            // blocks further pointer and socket events until YMove re-enables it.
            if (socket.socketTag.name == container.socketTag.name)
            {
                GetComponent<BoxCollider2D>().enabled = false;
                StartCoroutine(YMove());
            }
        }

        IEnumerator YMove()
        {
            // If a save begins during the pour, BeforeSaveHandler resets and destroys the seed;
            // this subscription is removed after the 1.5 s wait.
            DHSharing.Instance.onBeforeSave += BeforeSaveHandler;
            float endTime = Time.time + 0.6f;

            Vector3 currPosition = GetComponentInChildren<DHSprites>().transform.localPosition;
            Vector3 endPosition = currPosition + new Vector3(0f, 0.7f, 0f);

            Vector3 currRotation = new Vector3(0f, 0f, container.rotate);
            Vector3 endRotation = new Vector3(0f, 0f, 130f);

            // The factor is 1 minus remaining time / 1.2, and remaining time starts at 0.6, so the
            // factor runs from 0.5 to 1 and the sprite starts halfway toward 0.7 units up and 130
            // degrees. Example: 0.3 s in, the factor is 1 - 0.3 / 1.2 = 0.75.
            while (Time.time <= endTime)
            {
                GetComponentInChildren<DHSprites>().transform.localPosition = Vector3.Slerp(currPosition, endPosition, 1 - ((endTime - Time.time) / 1.2f));
                GetComponentInChildren<DHSprites>().transform.localEulerAngles = Vector3.Slerp(currRotation, endRotation, 1 - ((endTime - Time.time) / 1.2f));
                yield return null;
            }

            // Snaps to the exact end pose, since the last frame inside the loop can stop short of
            // factor 1.
            GetComponentInChildren<DHSprites>().transform.localPosition = endPosition;
            GetComponentInChildren<DHSprites>().transform.localEulerAngles = endRotation;

            // The new plant sits at the local origin of the seed's parent with no rotation.
            GameObject go = Instantiate(plant);
            go.transform.SetParent(transform.parent);
            go.transform.localEulerAngles = Vector3.zero;
            go.transform.localPosition = Vector3.zero;
            if (null != seedParticle)
            {
                seedParticle.ParticleSystem.transform.localEulerAngles = new Vector3(320f, -90f, 270f);
                seedParticle.ParticleSystem.Play();
            }
            if (null != seedingSoundController)
                seedingSoundController.Play();
            yield return new WaitForSeconds(1.5f);

            // Bush plants keep their own sprites; only flowers take this seed's flower sprite.
            if (!isBush)
                go.GetComponent<DHESprout>().SetFlowerSprites(flower);

            GetComponent<BoxCollider2D>().enabled = true;
            seedingSoundController.Stop();
            DHSharing.Instance.onBeforeSave -= BeforeSaveHandler;

            if (null != boomSound)
                ManagerSingleton<DHSoundManager>.Instance.Play(boomSound);
            // With a boom particle, destruction waits for the particle's duration; without one the
            // seed is reset and destroyed at once.
            if (null != boomParticle)
            {
                boomParticle.ParticleSystem.Play();
                StartCoroutine(HandleSeedTextures(boomParticle.ParticleSystem.main.duration));
            }
            else
            {
                GetComponentInChildren<DHSprites>().transform.localPosition = Vector3.zero;
                GetComponent<DHDraggableObject>().DestroyMe();
            }
        }

        IEnumerator HandleSeedTextures(float delay)
        {
            // Seed sprites stay hidden while the boom plays, then are re-enabled before the sprite
            // child is reset and the seed is destroyed through its draggable.
            foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>())
                sr.enabled = false;

            yield return new WaitForSeconds(delay);

            foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>())
                sr.enabled = true;

            GetComponentInChildren<DHSprites>().transform.localPosition = Vector3.zero;
            GetComponent<DHDraggableObject>().DestroyMe();
        }

        private void BeforeSaveHandler()
        {
            // Resets the sprite child that YMove lifted, destroys the seed, and unsubscribes
            // itself so it runs at most once per pour.
            GetComponentInChildren<DHSprites>().transform.localPosition = Vector3.zero;
            GetComponent<DHDraggableObject>().DestroyMe();
            DHSharing.Instance.onBeforeSave -= BeforeSaveHandler;
        }

        void Start()
        {
            MyInit();
            // This subscription lasts until OnDestroy, unlike the per-pour one in YMove.
            DHSharing.Instance.onBeforeSave += HandleBeforeSave;
        }

        private void HandleBeforeSave()
        {
            // Unity's overloaded equality makes a destroyed component equal null, so a call
            // arriving after destruction returns here.
            if (null == this)
                return;

            // Stops YMove and HandleSeedTextures, then stops playing particles and restores the
            // collider that YMove disabled.
            StopAllCoroutines();

            if (null != boomParticle && boomParticle.ParticleSystem.isPlaying)
                boomParticle.ParticleSystem.Stop();

            if (null != seedParticle && seedParticle.ParticleSystem.isPlaying)
                seedParticle.ParticleSystem.Stop();

            GetComponent<BoxCollider2D>().enabled = true;
        }

        void MyInit()
        {
            // Each call allocates a controller; it follows the seed at its origin, plays in 3D and
            // does not start on its own.
            seedingSoundController = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(seedingSound);
            DHUtilities.SetParent(seedingSoundController, this);
            seedingSoundController.LocalPosition = Vector2.zero;
            seedingSoundController.LockZToCamera = true;
            seedingSoundController.is3D = true;
            seedingSoundController.source.playOnAwake = false;
            if (seedingSoundController.IsPlaying)
                seedingSoundController.Stop();
            if (!initiateDic)
            {
                flowerDic = new Dictionary<DHSocket, GameObject>();
                bushDic = new Dictionary<DHSocket, GameObject>();
                initiateDic = true;
            }

            // Each matching socket gets a preview, created under the socket to take its position
            // and then moved up to the socket's parent. This keeps searches under the socket, such
            // as GetComponentInChildren<DHESprout>, from finding it. DontSave keeps it out of
            // saved scenes.
            if (isBush == false && hasBeenInitiatedFlowerDic == false)
            {
                hasBeenInitiatedFlowerDic = true;
                DHSocket sock;
                foreach (Object obj in FindObjectsOfType(typeof(DHSocket)))
                {
                    sock = (DHSocket)obj;
                    if (sock.socketTag.name == container.socketTag.name)
                    {
                        GameObject iob1 = Instantiate(plant);
                        iob1.hideFlags = HideFlags.DontSave;
                        iob1.transform.SetParent(sock.transform);
                        iob1.transform.localPosition = Vector3.zero;
                        // Previews show the grown size at once instead of growing.
                        iob1.GetComponent<DHESprout>().growThis.localScale = Vector3.one;
                        iob1.GetComponent<DHESprout>().SetFlowerScaleToOne();
                        foreach (SpriteRenderer s in iob1.GetComponentsInChildren<SpriteRenderer>())
                            s.material = shaderMat;
                        iob1.SetActive(false);
                        iob1.transform.SetParent(sock.transform.parent);

                        // A socket already in the dictionary keeps its first preview, but the new
                        // instance is still registered as a sprout.
                        if (!flowerDic.ContainsKey(sock))
                        {
                            flowerDic.Add(sock, iob1);
                        }
                        sprouts.Add(iob1.GetComponent<DHESprout>());
                    }
                }
            }

            // Same as the flower pass but without SetFlowerScaleToOne and without registering in
            // sprouts, so OnPointerDown never restyles bush previews.
            if (isBush && hasBeenInitiatedBushDic == false)
            {
                hasBeenInitiatedBushDic = true;
                DHSocket sock;
                foreach (Object obj in FindObjectsOfType(typeof(DHSocket)))
                {
                    sock = (DHSocket)obj;
                    if (sock.socketTag.name == container.socketTag.name)
                    {
                        GameObject iob1 = Instantiate(plant);
                        iob1.hideFlags = HideFlags.DontSave;
                        iob1.transform.SetParent(sock.transform);
                        iob1.transform.localPosition = Vector3.zero;
                        iob1.GetComponent<DHESprout>().growThis.localScale = Vector3.one;
                        foreach (SpriteRenderer s in iob1.GetComponentsInChildren<SpriteRenderer>())
                            s.material = shaderMat;

                        iob1.SetActive(false);
                        iob1.transform.SetParent(sock.transform.parent);

                        if (!bushDic.ContainsKey(sock))
                            bushDic.Add(sock, iob1);
                    }
                }
            }

        }

        /// <summary>
        /// While hovering an empty matching socket the seed tilts to the container's angle; exit
        /// resets it to 0, and hold snaps it to the socket plus the container's offset. These three
        /// compare tags by reference, the rest by name.
        /// </summary>
        protected override void OnOverSocketEnter(object sender, DHSocket socket)
        {
            base.OnOverSocketEnter(sender, socket);

            if (socket.socketTag == container.socketTag && socket.GetComponentInChildren<DHESprout>() == null)
                LocalRotation = container.rotate;
        }

        protected override void OnOverSocketExit(object sender, DHSocket socket)
        {
            base.OnOverSocketExit(sender, socket);

            if (socket.socketTag == container.socketTag && socket.GetComponentInChildren<DHESprout>() == null)
                LocalRotation = 0f;
        }

        protected override void OnOverSocketHold(object sender, DHSocket socket)
        {
            base.OnOverSocketHold(sender, socket);

            if (socket.socketTag == container.socketTag && socket.GetComponentInChildren<DHESprout>() == null)
                WorldPosition = socket.WorldPosition + container.offset;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            DHSharing.Instance.onBeforeSave -= HandleBeforeSave;
            // Clearing the static flags makes the next MyInit build fresh dictionaries and
            // previews.
            initiateDic = hasBeenInitiatedFlowerDic = hasBeenInitiatedBushDic = false;
        }

    }
}
