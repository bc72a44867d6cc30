using UnityEngine;
using UnityEngine.Rendering;

namespace Dollhouse.Core
{
    public abstract class IRequireOrderAndLayerUpdate : DHMonoBehaviour
    {
        public static int[] sortingLayerIdentifiers;

        [FastSerializer.IgnoreFastSerialize]
        public int SortingOrder
        {
            get
            {
                return this.SortingGroup.sortingOrder;
            }
            set
            {
                this.SortingGroup.sortingOrder = value;
            }
        }

        [FastSerializer.IgnoreFastSerialize]
        public int SortingLayerID
        {
            get
            {
                return this.SortingGroup.sortingLayerID;
            }
            set
            {
                this.SortingGroup.sortingLayerID = value;
            }
        }

        private SortingGroup sortingGroup;

        /// <summary>
        /// Autofills SortingGroup if none exist.
        /// </summary>
        public SortingGroup SortingGroup
        {
            get
            {
                if (this.sortingGroup == null)
                {
                    this.sortingGroup = GetComponent<SortingGroup>();

                    if (this.sortingGroup == null)
                    {
                        this.sortingGroup = gameObject.AddComponent<SortingGroup>();
                    }
                }

                return this.sortingGroup;
            }
        }

        /// <summary>
        /// Force derived classes to user awake, if they need
        /// to use another one they can just use a coroutine
        /// </summary>
        protected virtual void Awake()
        {
            // Cache only once.
            if (sortingLayerIdentifiers == null)
            {
                System.Type layerType = typeof(SpriteLayer);
                string[] names = System.Enum.GetNames(layerType);
                int size = names.Length;

                sortingLayerIdentifiers = new int[size];

                for (int i = 0; i < size; i++)
                {
                    sortingLayerIdentifiers[i] = SortingLayer.NameToID(names[i]);
                }
            }
        }

        /// <summary>
        /// Auto updates our spriterenderer sorting order and sorting order based on the parent.
        /// </summary>
        /// <param name="sortingOrder">Sorting order.</param>
        /// <param name="sortingLayer">Sorting layer.</param>
        public void UpdateSorting(int sortingOrder, SpriteLayer sortingLayer)
        {
            this.SortingGroup.sortingOrder = sortingOrder;
            this.SortingGroup.sortingLayerID = sortingLayerIdentifiers[(byte)sortingLayer];
        }

        public void UpdateSorting(int sortingOrder, int sortingID)
        {
            this.SortingGroup.sortingOrder = sortingOrder;
            this.SortingGroup.sortingLayerID = sortingID;
        }

        /// <summary>
        /// Sets the sorting order and keeps the sorting layer.
        /// </summary>
        public void UpdateSorting(int sortingOrder)
        {
            this.SortingGroup.sortingOrder = sortingOrder;
        }
    }
}
