/*
 * Gives a scene object an integer ID that persistent data and reference wrappers use to find it
 * again. DHIdentifier registers with the pool manager in Awake and unregisters in OnDestroy, and
 * it caches, once, whether the object also carries share or gift item components. It can also
 * search the scene hierarchy for the object with a given ID. DHIdentifierHolder is the
 * serializable side of that link: it stores an ObjectID together with the game hash it was made
 * in, and it reports ID 0 whenever the running game hash differs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;


namespace Dollhouse.Core
{
    [DisallowMultipleComponent]
    public class DHIdentifier : MonoBehaviour
    {
        public int ID;

        /// <summary>
        /// HaveFlag(None) is always true, because masking with zero gives zero.
        /// </summary>
        [Flags]
        public enum IdentifierFlags : byte
        {
			None = 0,
			FlagsAreSet = 1 << 0, //dacă flags update a fost deja făcut
           ShareItem = 1 << 1,
            GiftItem = 1 << 2,
        }

        IdentifierFlags flags;

        bool added = false;

        public void AddFlag(IdentifierFlags flag)
        {
            flags |= flag;
        }

        public bool HaveFlag(IdentifierFlags flag)
        {
            // Every bit of the argument must be set, so HaveFlag(ShareItem | GiftItem) is true
            // only when both are present.
            return (flags & flag) == flag;
        }

		void UpdateFlagsIfRequired()
		{
			if (HaveFlag (IdentifierFlags.FlagsAreSet)) {
				return;
			}

			// Earlier AddFlag calls are cleared here unless FlagsAreSet was already among them.
			flags = IdentifierFlags.None;

			if(this.GetComponent<DHShareItem>() != null){
				AddFlag (IdentifierFlags.ShareItem);
			}
			if(this.GetComponent<DHGiftItem>() != null){
				AddFlag (IdentifierFlags.GiftItem);
			}

			AddFlag(IdentifierFlags.FlagsAreSet);
		}

        #region UNITY_FLOW

        public void Awake()
        {
            // hideFlags is compared as a whole, so only an object whose flags equal exactly
            // DontSave is kept out of the pool. Combined values such as HideAndDontSave still
            // register.
            if (ManagerSingleton<DHPoolManager>.Instance != null && !added && this.gameObject.hideFlags != HideFlags.DontSave)
            {
                ManagerSingleton<DHPoolManager>.Instance.AddItem(this);
				UpdateFlagsIfRequired ();
                added = true;
            }
        }

		public void OnDestroy()
        {
            // Only an identifier that registered itself in Awake removes itself, so an
            // unregistered one never touches the pool manager.
            if (added)
            {
                ManagerSingleton<DHPoolManager>.Instance.RemoveItem(this);
                added = false;
            }
        }

        #endregion

        /// <summary>
        /// Depth-first, pre-order search: the node is checked before its children, and the first
        /// match ends the search.
        /// </summary>
        private static GameObject FindRecurent(Transform obj, int ID)
        {
            DHIdentifier objID = obj.GetIdentifier();

            if (objID != null && objID.ID == ID )
            {
                return obj.gameObject;
            }

            int count = obj.childCount;
            for (int i = 0; i < count; ++i)
            {
                GameObject id = FindRecurent(obj.GetChild(i), ID);

                if (id != null)
                {
                    return id;
                }
            }

            return null;
        }

        /// <summary>
        /// With no root given, only the active scene's root objects are searched, in the order
        /// Unity returns them. The result is null when no match is found.
        /// </summary>
        public static GameObject FindFromID(int ID, Transform trans = null)
        {
            if (trans == null)
            {
                GameObject[] objs = SceneManager.GetActiveScene().GetRootGameObjects();
                foreach (var o in objs)
                {
                    GameObject id = FindRecurent(o.transform, ID);

                    if (id != null)
                    {
                        return id;
                    }
                }
            }
            else
            {
                GameObject id = FindRecurent(trans, ID);

                if (id != null)
                {
                    return id;
                }
            }

            return null;
        }
    }

    [Serializable]
    public class DHIdentifierHolder
    {
        /// <summary>
        /// Raw stored ID. Reading it through the ID property also checks the game hash.
        /// </summary>
        public int ObjectID;

        public uint GameID;

        static uint currentGame = 0;

        static UnityEngine.Events.UnityAction<Scene, LoadSceneMode> SetUpSceneLoadCallback;

        /// <summary>
        /// Runs once at startup to hook scene loads, so holders created before a game hash existed
        /// get stamped when a scene arrives.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        static void SetCurrentGame()
        {
            if (SetUpSceneLoadCallback == null)
            {
                SetUpSceneLoadCallback = new UnityEngine.Events.UnityAction<Scene, LoadSceneMode>(SceneLoaded);
            }

            SceneManager.sceneLoaded += SetUpSceneLoadCallback;
        }

        static void SceneLoaded(Scene arg0, LoadSceneMode arg1)
        {
            lock (holders)
            {
                holders.RemoveAll(r => !r.IsAlive);
                foreach (WeakReference reference in holders)
                {
                    DHIdentifierHolder holder = reference.Target as DHIdentifierHolder;
                    // Only holders that are still unstamped get the current hash. Holders from
                    // another game keep theirs, so their ID keeps reading 0.
                    if (holder != null && holder.GameID == 0)
                    {
                        holder.GameID = DHGameManager.Instance.gameHash;
                    }
                }
            }
        }

        static List<WeakReference> holders = new List<WeakReference>();


        public DHIdentifierHolder()
        {
            lock (holders)
            {
                holders.Add(new WeakReference(this));
            }
        }

        ~DHIdentifierHolder()
        {
            lock (holders)
            {
                holders.RemoveAll(r => !r.IsAlive);
            }
        }

        /// <summary>
        /// A holder with GameID 0 takes the current gameHash on first read. For example, GameID 5
        /// read while gameHash is 7 returns 0 rather than ObjectID.
        /// </summary>
        public int ID
        {
            get
            {
                if (GameID == 0)
                {
                    GameID = DHGameManager.Instance.gameHash;
                }
                else if (DHGameManager.Instance.gameHash != GameID)
                {
                    return 0;
                }

                return ObjectID;
            }
        }

        /// <summary>
        /// Equality is by reference only, and GetHashCode stays reference-based to match it.
        /// </summary>
        public override bool Equals(System.Object o)
        {
            // If parameter is null return false.
            if (o == null)
            {
                return false;
            }

            // If parameter cannot be cast to DHIdentifierHolder return false.
            DHIdentifierHolder holder = o as DHIdentifierHolder;
            if ((object)holder == null)
            {
                return false;
            }

            // Return true if the references match:
            return ((object)holder == (object)this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return ID.ToString();
        }

        /// <summary>
        /// Compares IDs, so a holder from another game (ID 0) equals an identifier whose ID is also
        /// 0.
        /// </summary>
        public static bool operator ==(DHIdentifierHolder holder, DHIdentifier identifier)
        {
            if (System.Object.ReferenceEquals(holder, identifier))
            {
                return true;
            }
            if ((object)holder == null || (object)identifier == null)
            {
                return false;
            }

            return holder.ID == identifier.ID;
        }

        public static bool operator !=(DHIdentifierHolder holder, DHIdentifier identifier)
        {
            return !(holder == identifier);
        }

        public static implicit operator int(DHIdentifierHolder holder)
        {
            return holder.ID;
        }
    }

}
