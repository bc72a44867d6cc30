using UnityEngine;

namespace Dollhouse.Custom.Grandparents
{
    public class DHCSetSpritesMaterial : MonoBehaviour
    {
        private void Start()
        {
            GameObject[] array = this.prefabs;
            for (int i = 0; i < array.Length; i++)
            {
                foreach (SpriteRenderer spriteRenderer in array[i].GetComponentsInChildren<SpriteRenderer>())
                {
                    spriteRenderer.material = this.spriteMat;
                }
            }
        }

        public Material spriteMat;

        public GameObject[] prefabs;
    }
}
