using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Dollhouse.Core
{
    ///<summary>
    ///Gift manager: Handle all of the game gifts, instantiation...
    ///</summary>
    [FastSerializer.IgnoreFastSerialize()]
    public class DHGiftsManager : ManagerSingleton<DHGiftsManager>
    {
        [SerializeField]
        private int[] giftIdentifiers;

        public int[] GiftIdentifiers { get { return giftIdentifiers; } set { giftIdentifiers = value; } }

        bool started;

        #region HandleMethods
        public override void HandleStart()
        {
            started = true;
        }
        #endregion

        #region Functions
        ///<summary>
        ///Returns randomized gifts based on a seed, attributes in inspector. Useful for won't get tired animation in starting room 
        ///</summary>
        ///<param name="count">Count of gifts generated</param>
        ///<param name="seed">Seed used for generating</param>
        public IEnumerable<GameObject> GetRandomGifts(int count, int seed)
        {
            if (!started)
            {
                Debug.LogError("Please call this after all objects are initialized!");
                yield break;
            }
            List<GameObject> giftObjects = ManagerSingleton<DHPoolManager>.Instance.GetObjectsFromList(GiftIdentifiers,GiftIdentifiers.Length,(GameObject gameObject)=>
                {
                    if (gameObject.GetComponent<DHGiftItem>() == null)
                    {
                        return false;
                    }

                    return true;
                });

            if (count > giftObjects.Count)
            {
                count = giftObjects.Count;
            }

            if (giftObjects.Count > 0)
            {
                DHUtilities.Shuffle(giftObjects, seed);
            }
            for (int i = 0; i < count; i++)
            {
                yield return giftObjects[i];
            }
        }

        ///<summary>
        ///Returns randomized gift, attributes in inspector
        ///</summary>
        ///<returns>Randomized gift (calculated each call)</returns>
        public GameObject GetRandomGift()
        {
            if (!started)
            {
                Debug.LogError("Please call this after all objects are initialized!");
                return null;
            }

            List<GameObject> giftObjects = ManagerSingleton<DHPoolManager>.Instance.GetObjectsFromList(GiftIdentifiers,GiftIdentifiers.Length,(GameObject gameObject)=>
                {
                    if (gameObject != null && gameObject.GetComponent<DHGiftItem>() == null)
                    {
                        return false;
                    }

                    return true;
                });

            if (giftObjects.Count > 0)
            {
                DHUtilities.Shuffle(giftObjects);
                return giftObjects[0];
            }
            return null;
        }
        #endregion
    }

}
