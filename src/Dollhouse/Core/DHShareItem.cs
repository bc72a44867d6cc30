using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Dollhouse.Extensions;
using UnityEngine;

namespace Dollhouse.Core
{
    /// <summary>
    /// Note: To actually make this persistant, all the variables above 
    /// are required to be STATIC within the game. Example: Not random
    /// to create items in collectthebutterfly since they will restore
    /// as static, but items from the core have it since they should be
    /// saved through all games.
    /// </summary>
    [DisallowMultipleComponent]
    public class DHShareItem : DHMonoBehaviour
    {
        /// <summary>
        /// This defines if the item should be able to be shared. There are reasons you 
        /// might want this to be off. Such as an item within the save file that holds
        /// floating point or other data the DS cannot save/decode properly. 
        /// </summary>
        public bool enabledSharing;

        /// <summary>
        /// This define the object Information, which holds a originGame
        /// (Which game was the original creator of this object), the game
        /// it currently belongs to and an objectID created for this game.
        /// </summary>
        [Serializable]
        public class ShareInformation
        {
            /// <summary>
            /// If this is set to a value, then we'll test against itself to save
            /// a event/skin. Else if left as is, it will compare it against itself
            /// including the charactername (if applicable)
            /// </summary>
            public int staticObjectID;
            public string originGame = "none";
            public string currentGame = "none";
            public int objectID = -1;

            /// <summary>
            /// Quick way to check if we were the ones who spawned this shareitem.
            /// </summary>
            /// <returns><c>true</c> if this instance belongs to this game ; otherwise, <c>false</c>.</returns>
            public bool BelongToThisGame()
            {
                return this.currentGame == MonoSingleton<DHGameManager>.Instance.GameName;
            }

            /// <summary>
            /// Determines whether this instance is from this game.
            /// </summary>
            /// <returns><c>true</c> if this instance is from this game; otherwise, <c>false</c>.</returns>
            public bool IsFromThisGame()
            {
                return this.originGame == MonoSingleton<DHGameManager>.Instance.GameName;
            }

            /// <summary>
            /// Returns a <see cref="System.String"/> that represents the current <see cref="Dollhouse.Core.DHShareItem+ShareInformation"/>
            /// </summary>
            /// <returns>A <see cref="System.String"/> that represents the current <see cref="Dollhouse.Core.DHShareItem+ShareInformation"/>.</returns>
            public override string ToString()
            {
                StringBuilder strb = new StringBuilder(this.originGame);
                strb.Append("_");
                strb.Append(this.objectID);

                return strb.ToString();
            }

            /// <summary>
            /// Operator ==
            /// </summary>
            /// <param name="a">The first DHShareItem.ShareInformation.</param>
            /// <param name="b">The second DHShareItem.ShareInformation.</param>
            public static bool operator == (ShareInformation a, ShareInformation b)
            {
                if(a.staticObjectID != 0 || b.staticObjectID != 0)
                {
                    return a.staticObjectID == b.staticObjectID;
                }
                else
                {
                    return a.objectID == b.objectID && a.originGame == b.originGame;                    
                }
            }

            /// <summary>
            /// Operator !=
            /// </summary>
            /// <param name="a">The first DHShareItem.ShareInformation.</param>
            /// <param name="b">The second DHShareItem.ShareInformation.</param>
            public static bool operator != (ShareInformation a, ShareInformation b)
            {
                return !(a == b);
            }

            public override bool Equals(object b)
            {
                if(b == null)
                {
                    return false;
                }
                ShareInformation test = (ShareInformation)b;
                if((object)test == null)
                {
                    return false;
                }
                
                if(this.staticObjectID == 0 != (test.staticObjectID == 0))
                {
                    return false;
                }

                if(this.staticObjectID != 0 || test.staticObjectID != 0)
                {
                    return this.staticObjectID == test.staticObjectID;
                }
                else
                {
                    return this.objectID == test.objectID && this.originGame == test.originGame;
                }
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Holds ShareItems, so we can quickly check if they exist based on if we save.
        /// </summary>
        public static List<DHShareItem> shareItems = new List<DHShareItem>();

        /// <summary>
        /// The object information, holds a originGame, currentGame and objectID.
        /// </summary>
        public ShareInformation shareInformations = new ShareInformation();

        private DHECharacterController character;

        public bool IsCharacter
        {
            get
            {
                return this.character != null;
            }
        }

        public DHECharacterController Character
        {
            get
            {
                return this.character;
            }
        }

        private bool addedToList = false;

        /// <summary>
        /// If this object comes from this game, or was just injected in here and
        /// came originally from another game.
        /// </summary>
        /// <returns><c>true</c> if this instance is from this game; otherwise, <c>false</c>.</returns>
        public bool IsFromThisGame()
        {
            return this.shareInformations.originGame == MonoSingleton<DHGameManager>.Instance.GameName;
        }

        /// <summary>
        /// Checks whether any registered share item matches the given information,
        /// using the equality operator.
        /// </summary>
        /// <returns><c>true</c>, if object was found, <c>false</c> otherwise.</returns>
        /// <param name="itm">The item we're searching for.</param>
        public static bool ContainsObject(DHShareItem.ShareInformation itm)
        {
            foreach (DHShareItem item in shareItems)
            {
                if (item.shareInformations == itm)
                {
                    return true;
                }
            }

            return false;
        }

        void OnDestroy()
        {
            if(this.addedToList)
                shareItems.Remove(this);
        }

        /// <summary>
        /// As soon as we're created, grab info and add us to the list.
        /// </summary>
        public void Awake()
        {
            if (!this.addedToList)
            {
                if (this.shareInformations.currentGame == "none")
                {
                    this.shareInformations.currentGame = MonoSingleton<DHGameManager>.Instance.GameName;
                }
                
                if (this.shareInformations.originGame == "none")
                {
                    this.shareInformations.originGame = MonoSingleton<DHGameManager>.Instance.GameName;
                }
                
                this.shareInformations.objectID = this.gameObject.GetIdentifier().ID;
                this.character = GetComponent<DHECharacterController>();
                shareItems.Add(this);
                this.addedToList = true;
            }
        }

        private bool _isDead = false;
        public bool IsDead
        {
            get
            {
                return this._isDead;
            }
            private set
            {
                this._isDead = value;
            }
        }

        /// <summary>
        /// Preprare ourselves for destruction.
        /// </summary>
        public void ProperDestroy()
        {
            if (this.IsDead)
            {
                return;
            }

            this.IsDead = true;

            DHSocket[] sockets = this.GetComponentsInChildren<DHSocket>(true);

            foreach (DHSocket socket in sockets)
            {
                if (socket != null)
                {
                    socket.RemoveAll();
                }
            }
            this.StartCoroutine(this.YDestroyGameObject());
        }

        /// <summary>
        /// Wait for the sharing to finish then start.
        /// </summary>
        IEnumerator Start()
        {
            // Wait for sharing to be done.
            yield return new WaitWhile(delegate
            {
                return DHSharing.Instance.IsLoading;
            });
            //wait for object placement
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            
            DHDraggableObject draggable = GetComponent<DHDraggableObject>();
            
            draggable.OnPointerDown += this.HandleOnPointerDown;
            draggable.OnRemovedFromSocket += this.HandleSocketEvent;
            draggable.OnOverSocketRecieve += this.HandleSocketEvent;
        }

        private void UpdateCurrentGame()
        {
            // Update the current game.
            this.shareInformations.currentGame = MonoSingleton<DHGameManager>.Instance.GameName;

            // Update the childs of this object respectively.
            DHShareItem[] childShareItems = this.GetComponentsInChildren<DHShareItem>(true);
            int childshareItemSize = childShareItems.Length;
            for(int x = 0; x < childshareItemSize; x++)
            {
                childShareItems[x].shareInformations.currentGame = this.shareInformations.currentGame;
            }
        }

        private void HandleSocketEvent(object sender, DHSocket socket)
        {
            this.UpdateCurrentGame();
        }

        private void HandleOnPointerDown(object sender, Vector2 position)
        {
            this.UpdateCurrentGame();
        }

        /// <summary>
        /// Call for destroying our gameObject.
        /// </summary>
        private IEnumerator YDestroyGameObject()
        {
            yield return new WaitForEndOfFrame();
            Destroy(this.gameObject);
        }
    }
}
