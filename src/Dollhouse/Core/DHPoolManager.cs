/*
 * Keeps a registry of scene objects tagged with a DHIdentifier so callers can fetch an inactive
 * instance by numeric ID, and decides what happens when a pooled object is destroyed. Identifiers
 * register and unregister through AddItem and RemoveItem. The list is sorted by ID lazily, only
 * when a lookup or removal needs it, so binary searches can run on it. DestroyGameObject first
 * notifies the destroy listeners. It then either exports a shared item back to its origin game's
 * Restore folder, or keeps the object by deactivating it or by resetting a draggable and queueing
 * an intro animation. HandleUpdate advances those animations each frame, and BeforeSave completes
 * them before a save or load.
 */
#region Packages
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
#endregion

namespace Dollhouse.Core
{
    using Core;
    /// <summary>
    /// Object pool manager
    /// </summary>
    [CommonManager]
    [FastSerializer.IgnoreFastSerialize]
    public class DHPoolManager : ManagerSingleton<DHPoolManager>
    {
        #region Monobehaviour
        /// <summary>
        /// Comparer used to easily find an element with an id
        /// </summary>
        public class IdentifierHolderComparer : IComparer<IdentifierHolder>
        {
            /// <summary>
            /// Compares the element ID
            /// </summary>
            /// <returns>The comparison</returns>
            /// <param name="x">The identifier.</param>
            /// <param name="y">The identifier.</param>
            public int Compare(IdentifierHolder x, IdentifierHolder y)
            {
                // Orders holders by ascending ID and ignores the identifier reference, so holders
                // that share an ID compare equal and their relative order after Sort is not fixed.
                return x.ID.CompareTo(y.ID);
            }
        }



        /// <summary>
        /// Used to create a pool manager element
        /// </summary>
        public class IdentifierHolder
        {
            /// <summary>
            /// Identifier instance
            /// </summary>
            public DHIdentifier identifier;
            /// <summary>
            /// Element's ID
            /// </summary>
            public int ID;
        }
        #endregion


        #region Private Fields
        /// <summary>
        /// Registry of identifier holders; it is in ID order only while requireSort is false, and
        /// several holders may share one ID.
        /// </summary>
        private List<IdentifierHolder> objects = new List<IdentifierHolder>();
        /// <summary>
        /// Intro animations in progress, advanced and pruned in HandleUpdate and flushed by
        /// BeforeSave.
        /// </summary>
        private List<ObjectIntroAnimation> objectAnimations = new List<ObjectIntroAnimation>();
        /// <summary>
        /// Destroy listeners invoked by DestroyGameObject; the list is created in HandleAwake, so
        /// StartListenToDestroy must not run before this manager has awoken.
        /// </summary>
        private List<Action<DHMonoBehaviour>> onDestroyDraggable;
        /// <summary>
        /// Set by AddItem and cleared once GetObject or RemoveItem sorts the list, so a burst of
        /// additions costs a single sort.
        /// </summary>
        private bool requireSort = false;
        private IdentifierHolderComparer comparer;
        #endregion

        #region Public Fields

        public GameObject foodParticle;
        public GameObject cookParticle;
        public AudioClip sleepAudioGeneral;
        public AudioClip sleepAudioGirl;

        #endregion

        /// <summary>
        /// Handles the awake.
        /// </summary>
        public override void HandleAwake()
        {
            //if we are not the first instance of the asset destroy our objects list
            //because in unity test framework objects are not completly destroyed from one test to another
            if(Instance != null)
            {
                objects = new List<IdentifierHolder>();
            }
            base.HandleAwake();
            onDestroyDraggable = new List<Action<DHMonoBehaviour>>();
            comparer = new IdentifierHolderComparer();

            // The same handler runs before both saving and loading, so no object is captured or
            // restored while it is still shrunk to zero scale mid-animation.
            DHSharing.Instance.onBeforeSave += BeforeSave;
            DHSharing.Instance.onBeforeLoad += BeforeSave;
        }
        /// <summary>
        /// Fetch an object from the pool (just deactivated non already on the scene)
        /// </summary>
        /// <returns>instance or null</returns>
        /// <param name="objID">int id</param>
        public GameObject GetObject(int objID)
        {
            // Sorts lazily here because the binary search below needs ID order.
            if(requireSort)
            {
                objects.Sort(comparer);
                requireSort = false;
            }
            List<IdentifierHolder> list = objects;
            // The probe holder carries only the ID, which is all the comparer reads; each
            // candidate it yields is still rechecked below against the live identifier.
            List<IdentifierHolder> exes = list.BinarySearchRange(new IdentifierHolder{ ID = objID }, comparer);

            for(int i = 0; i < exes.Count; ++i)
            {
                bool fromOtherGame = exes[i].identifier.HaveFlag(DHIdentifier.IdentifierFlags.ShareItem);

                // Only an inactive object counts as available; the identifier's current ID is
                // compared too, because the holder keeps the ID taken at AddItem time.
                if (exes[i].identifier && exes[i].identifier.ID == objID && !exes[i].identifier.gameObject.activeSelf)
                {
                    // A shared item is returned only if its DHShareItem reports that it belongs to
                    // this game; ordinary items pass directly.
                    if (!fromOtherGame || (fromOtherGame && exes[i].identifier.GetComponent<DHShareItem>().IsFromThisGame()))
                    {
                        return exes[i].identifier.gameObject;
                    }
                }
            }

            // No inactive, eligible instance with this ID exists.
            return null;
        }
        /// <summary>
        /// Fetchs an objects list from the pool manager
        /// </summary>
        /// <returns>The objects list.</returns>
        /// <param name="objectsID">Objects I ds.</param>
        /// <param name="maxCount">Max count.</param>
        public List<GameObject> GetObjectsFromList(int[] objectsID, int maxCount = 0, Func<GameObject, bool> shouldAccept = null)
        {
            List<GameObject> toRet = new List<GameObject>();

            for(int i = 0; i < objectsID.Length; ++i)
            {
                // A maxCount of 0 means no limit; the check runs before each fetch, so at most
                // maxCount objects are returned.
                if (maxCount != 0 && toRet.Count >= maxCount)
                    break;
                // GetObject does not activate what it returns, so a repeated ID yields the same
                // GameObject again unless shouldAccept or the caller changes its state first.
                GameObject get = GetObject(objectsID[i]);
                if(get != null)
                {
                    // Rejected objects do not count toward maxCount.
                    if (shouldAccept != null && !shouldAccept(get))
                        continue;
                    toRet.Add(get);
                }
            }
            return toRet;
        }
        /// <summary>
        /// Gets the objects from its transform
        /// </summary>
        /// <returns>The objects from child.</returns>
        /// <param name="objectsID">Objects I ds.</param>
        /// <param name="transform">Transform.</param>
        /// <param name="maxCount">Max count.</param>
        public List<GameObject> GetObjectsFromChild(int[] objectsID, Transform transform, int maxCount = 0, Func<DHIdentifier, bool> shouldAccept = null)
        {
            List<GameObject> toRet = new List<GameObject>();
            // The true argument includes inactive descendants, and the transform itself if it
            // carries an identifier.
            DHIdentifier[] identifiers = transform.GetComponentsInChildren<DHIdentifier>(true);

            foreach (int i in objectsID)
            {
                // Array.Find returns the first child with that ID, so a duplicate in objectsID
                // adds the same object twice; unlike GetObject, active state is not checked.
                DHIdentifier identifier = Array.Find(identifiers, (test) =>
                {
                    return test.ID == i;
                });
                if (identifier != null)
                {
                    if (shouldAccept != null && !shouldAccept(identifier))
                        continue;
                    toRet.Add(identifier.gameObject);
                }
                // The limit is checked after each ID: with maxCount 2 and IDs {5, 7, 9} all found,
                // the loop stops after 7.
                if (maxCount != 0 && toRet.Count >= maxCount)
                    break;

            }
            return toRet;
        }
        /// <summary>
        /// Add an element to the pool manager list, just identifier.cs should use it
        /// </summary>
        /// <param name="identifier">DHIdentifier instance</param>
        public void AddItem(DHIdentifier identifier)
        {
            // Appending breaks ID order, so the sort is deferred to the next GetObject or
            // RemoveItem.
            requireSort = true;
            objects.Add(new IdentifierHolder{ identifier = identifier, ID = identifier.ID });
        }
        /// <summary>
        /// Remove an element from the list
        /// </summary>
        /// <param name="identifier">DHIdentifier instance</param>
        public void RemoveItem(DHIdentifier identifier)
        {
            // BinarySearchRemove relies on ID order, so any pending additions are sorted in first.
            if(requireSort)
            {
                objects.Sort(comparer);
                requireSort = false;
            }
            // Several holders can share an ID, so the predicate picks the holder whose identifier
            // is this exact instance.
            objects.BinarySearchRemove(new IdentifierHolder{ ID = identifier.ID }, comparer, (element) =>
            {
                return element.identifier == identifier;
            }, true);
        }
        /// <summary>
        /// Start listening to a destroy object event
        /// </summary>
        /// <param name="action">Action to call</param>
        public void StartListenToDestroy(Action<DHMonoBehaviour> action)
        {
            // Duplicates are allowed, so an action added twice is called twice per destroy.
            onDestroyDraggable.Add(action);
        }
        /// <summary>
        /// Stop listening to a destyor object event
        /// </summary>
        /// <param name="action">Action to stop</param>
        public void StopListenToDestroy(Action<DHMonoBehaviour> action)
        {
            // List.Remove drops only the first matching delegate.
            onDestroyDraggable.Remove(action);
        }
        public override void HandleUpdate()
        {
            // count is cached, so each removal decrements it and steps j back to revisit the
            // element that slid into slot j.
            for (int j = 0, count = objectAnimations.Count; j < count; j++)
            {
                // Drops animations whose draggable is gone.
                if (objectAnimations[j].Draggable == null)
                {
                    objectAnimations.RemoveAt(j);
                    j--;
                    count--;
                    continue;
                }
                // UpdateAnimation returns true once the scale reaches one, and the finished entry
                // is removed.
                if (objectAnimations[j].UpdateAnimation())
                {
                    objectAnimations.RemoveAt(j);
                    j--;
                    count--;
                }
            }
        }
        #region Pool functions related method
        /// <summary>
        /// Scales a reset draggable from zero back to full size after a fixed delay.
        /// </summary>
        public class ObjectIntroAnimation
        {
            /// <summary>
            /// Seconds the object stays at zero scale before it starts growing.
            /// </summary>
            const float startOffsetTime = 4f;
            float instanceCreationTime;
            /// <summary>
            /// Per-frame step size; it grows by half of deltaTime each frame, so the growth
            /// accelerates.
            /// </summary>
            float speed;
            DHDraggableObject draggable;
            public ObjectIntroAnimation(DHDraggableObject draggable)
            {
                instanceCreationTime = Time.time;
                Draggable = draggable;
                // Hidden at zero scale until the delay ends.
                draggable.Sprites.Scale = Vector2.zero;
            }
            public DHDraggableObject Draggable
            {
                get
                {
                    return draggable;
                }
                private set
                {
                    draggable = value;
                }
            }
            public bool UpdateAnimation()
            {
                // Still waiting out the delay: for an animation created at Time.time 10, nothing
                // happens until 14.
                if (Time.time < instanceCreationTime + startOffsetTime)
                    return false;
                // Zero scale marks the first growing frame, and the object is made active here in
                // case it was deactivated.
                if(draggable.Sprites.Scale == Vector2.zero)
                {
                    draggable.gameObject.SetActive(true);
                }
                Vector2 unitVector = Vector2.one;
                // speed is incremented before use, so at 60 fps the steps are about 0.0083,
                // 0.0167, 0.025 and so on; covering the distance of about 1.414 from (0,0) to
                // (1,1) takes roughly 18 frames.
                draggable.Sprites.Scale = Vector2.MoveTowards(draggable.Sprites.Scale, unitVector, speed += Time.deltaTime / 2f);
                // MoveTowards lands exactly on the target once the remaining distance is within
                // the step, which makes this true.
                return draggable.Sprites.Scale == unitVector;
            }
        }
        /// <summary>
        /// Resets an active draggable to its initial position
        /// and starts its intro animation
        /// </summary>
        /// <param name="draggable">DHDraggableObject instance to reset</param>
        private void AfterObjectDestroy(DHDraggableObject draggable)
        {
            // Inactive objects are left as they are; only objects active in the hierarchy are
            // reset and animated back in.
            if (draggable.gameObject.activeInHierarchy)
            {
                draggable.ResetToInitialPosition();
                objectAnimations.Add(new ObjectIntroAnimation(draggable));
            }
        }

        public void DestroyGameObject(DHMonoBehaviour mono)
        {
            // Null listeners are pruned in place, and stepping i back keeps the next entry from
            // being skipped.
            for (int i = 0; i < onDestroyDraggable.Count; i++)
            {
                if (onDestroyDraggable[i] == null)
                {
                    onDestroyDraggable.RemoveAt(i);
                    --i;
                    continue;
                }
                // Listeners run before any export or reset below, so they see the object in its
                // pre-destroy state.
                onDestroyDraggable[i](mono);
            }

            DHShareItem shareItem = mono.GetComponent<DHShareItem>();

            // This branch handles shared items whose origin game differs from the running game.
            if (shareItem != null && shareItem.shareInformations.originGame != MonoSingleton<DHGameManager>.Instance.GameName)
            {
                // The origin game's folder under the shared folder, e.g. SharedFolder/GameB for an
                // item from GameB.
                string gamePath = Path.Combine(MonoSingleton<DHGameManager>.Instance.SharedFolder, shareItem.shareInformations.originGame);

                if (Directory.Exists(gamePath))
                {
                    // Before export, nested draggables from any origin other than the parent
                    // item's are removed. A removal changes socket contents, so the sockets are
                    // fetched again, and i = -1 with break restarts the scan from the first socket
                    // after the outer ++i.
                    DHSocket[] sockets = mono.GetComponentsInChildren<DHSocket>();
                    for (int i = 0; i < sockets.Length; i++)
                    {
                        for (int j = 0; j < sockets[i].DraggablesList.Count; j++)
                        {
                            DHShareItem childItem = sockets[i].DraggablesList[j].GetComponent<DHShareItem>();
                            if (childItem != null && childItem.shareInformations.originGame != shareItem.shareInformations.originGame)
                            {
                                var childDraggable = sockets[i].DraggablesList[j];
                                sockets[i].Remove(childDraggable);
                                childDraggable.DestroyMe();
                                sockets = mono.GetComponentsInChildren<DHSocket>();
                                i = -1;
                                break;
                            }
                        }
                    }

                    // The item, with what remains socketed in it, is serialized into the origin
                    // game's Restore folder and then destroyed in this scene.
                    string destinationPath = Path.Combine(gamePath, "Restore");
                    string fullPath = Path.Combine(destinationPath, shareItem.shareInformations + ".prefab");

                    FileStream closingFile = File.Open(fullPath, FileMode.Create, FileAccess.Write);
                    FastSerializer.PrefabSerializer.SerializePrefab(shareItem.gameObject, closingFile, true);
                    closingFile.Close();
                    Destroy(shareItem.gameObject);
                }
                else
                {
                    // When the origin folder is absent, the item stays here and is handled like a
                    // local one.
                    DHDraggableObject toReset = mono.GetComponent<DHDraggableObject>();

                    if (toReset != null)
                    {
                        AfterObjectDestroy(toReset);
                    }
                    else
                    {
                        mono.gameObject.SetActive(false);
                    }
                }

                // Shared items never reach the local handling below.
                return;
            }

            // Local objects are not destroyed: draggables are reset and animated back in, and
            // anything else is deactivated so GetObject can hand it out again.
            DHDraggableObject toReset2 = mono.GetComponent<DHDraggableObject>();
            
            if (toReset2 != null)
            {
                AfterObjectDestroy(toReset2);
            }
            else
            {
                mono.gameObject.SetActive(false);
            }
        }
        #endregion

        private void BeforeSave()
        {
            // Every pending animation is completed at once, leaving its object active at full
            // scale, and then the list is emptied.
            for (int animID = objectAnimations.Count; --animID >= 0;)
            {
                if (objectAnimations[animID].Draggable != null)
                {
                    objectAnimations[animID].Draggable.gameObject.SetActive(true);
                    objectAnimations[animID].Draggable.Sprites.Scale = Vector2.one;
                }
            }
            objectAnimations.Clear();
        }
    }
}
