using Dollhouse.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Custom
{

    /// <summary>
    /// On enable activate defined objects.
    /// On disable deactivate defined objects.
    /// Add this script to parent object.
    /// </summary>
    public class DHCHomeOnEnableObject : DHMonoBehaviour
    {
        public GameObject[] objects;

        // Use this for initialization
        IEnumerator Start()
        {
            if (objects == null || objects.Length == 0)
            {
                enabled = false;
                yield break;
            }
            yield return null;
        }

        void OnEnable()
        {
            for (int i = 0; i < objects.Length; i++)
            {
                if (objects[i])
                {
                    objects[i].SetActive(true);
                }
            }
        }

        void OnDisable()
        {
            for (int i = 0; i < objects.Length; i++)
            {
                if (objects[i])
                {
                    objects[i].SetActive(false);
                }
            }
        }
    }
}
