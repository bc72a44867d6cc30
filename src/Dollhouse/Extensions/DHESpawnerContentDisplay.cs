using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Player;

namespace Dollhouse.Extensions
{
    //-----------------------------------------------------------------
    // Displays various states on the spawners based on their content. For example, bundle sprite changes when individual items are
    // taken out and eventually the bundle becomes empty.
    //-----------------------------------------------------------------
    public class DHESpawnerContentDisplay : DHMonoBehaviour
    {
        #region Variables

        #region Private

        private DHSpawnerBase spawner;
        #endregion

        #region Serializable

        public Transform stateObjectsParent;
        public Transform emptyState;
        #endregion

        string err1 = "<color=brown><b>";
        string err2 = "</b></color>";
        #endregion

        #region Unity Events
        private void Start()
        {
            //Get the spawner script that is on this gameobject. It's necessary to ensure that the spawner is on this object.
            spawner = GetComponent<DHSpawnerBase>();
            if (spawner == null)  //This checks to see if there is a spawner. This also checks to see if there are any serialized fields that need to filled in.
            {
                Debug.LogError(err1 + "DHESpawnerContentDisplay needs a Spawner extension to operate on " + transform.parent.name + "/" + name + err2);
                enabled = false;
                return;
            }

            if (stateObjectsParent == null)
            {
                Debug.LogError(err1 + "stateObjectsParent is null in DHESpawnerContentDisplay on " + transform.parent.name + "/" + name + err2);
                enabled = false;
                return;
            }

            //Provide callbacks
            spawner.OnDraggableSpawned += OnSpawned;
            spawner.OnDraggableAdded += OnAdded;
        }
        void OnDestroy()
        {
            if (spawner == null)
                return;
            spawner.OnDraggableSpawned -= OnSpawned;
            spawner.OnDraggableAdded -= OnAdded;
        }
        #endregion

        #region Callbacks
        void OnSpawned(object sender, DHDraggableObject draggable)
        {
            Refresh();
        }

        void OnAdded(object sender, DHMonoBehaviour behaviour)
        {
            Refresh();
        }
        #endregion

        public void Refresh()
        {
            //All checks were passed in the Start function hence we can assume everything is fine here
            if (stateObjectsParent == null)
                return;

            int total = stateObjectsParent.childCount;                                                              //Total number of children bundle states
            float k = Mathf.InverseLerp(0, spawner.prefabsToSpawn.Length, spawner.AvailItemsCount);                 //We calculate a normalized value here to indicate how many items are still available to be taken out
            var lerp = k == 1f ? total : (k == 0f ? 0 : Mathf.CeilToInt(Mathf.Lerp(0, total, k)));  //This value now will ensure that if k == 1 (100%) then lerp will be total, if k == 0 (0%) then lerp will be 0

            Refresh(lerp - 1);                                                                                      //This will now refresh bundle state to be active at correct index.
        }

        private void Refresh(int index)
        {
            if (stateObjectsParent == null)
                return;

            for (int i = 0; i < stateObjectsParent.childCount; i++)
            {
                stateObjectsParent.GetChild(i).gameObject.SetActive(i == index);
            }
            if (emptyState)
                emptyState.gameObject.SetActive(index < 0);
        }
    }
}
