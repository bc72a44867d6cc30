/*
 * At start, gives every SpriteRenderer under each listed object the same material.
 */
using UnityEngine;

namespace Dollhouse.Custom.Grandparents
{
    public class DHCSetSpritesMaterial : MonoBehaviour
    {
        private void Start()
        {
            for (int i = 0; i < this.prefabs.Length; i++)
            {
                // GetComponentsInChildren skips inactive children by default, so sprites under
                // inactive objects keep their material.
                foreach (SpriteRenderer spriteRenderer in this.prefabs[i].GetComponentsInChildren<SpriteRenderer>())
                {
                    spriteRenderer.material = this.spriteMat;
                }
            }
        }

        public Material spriteMat;

        public GameObject[] prefabs;
    }
}
