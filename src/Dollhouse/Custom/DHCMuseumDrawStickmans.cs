using UnityEngine;
using Dollhouse.Core;
using System.Collections.Generic;

namespace Dollhouse.Custom
{
    /// <summary>
    /// Code for "Drawings" site, for when the user clicks several times on the stickmans
    /// and a new drawing appears until they run out of different drawings for each stickman
    /// </summary>
    public class DHCMuseumDrawStickmans : DHInteractive
    {
        public List<SpriteRenderer> drawings; //real drawings
        public AudioClip clickSound;        

        public int lastRandNum;

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);

            int rand = Random.Range(0, drawings.Count);

            if (!IsEnabledAll())
            {
                DHSoundManager.Instance.Play(clickSound, 1f, 0f, false, false, transform, false, false, 1f);

                while (drawings[rand].enabled)
                {
                    rand = Random.Range(0, drawings.Count);
                }
                drawings[rand].enabled = true;
                lastRandNum = rand;
            }
        }

        bool IsEnabledAll()
        {
            foreach (SpriteRenderer sr in drawings)
            {
                if (!sr.enabled)
                    return false;
            }

            return true;
        }

        void Start()
        {
            DHSharing.Instance.onBeforeSave += HandleBeforeSave;
        }

        void HandleBeforeSave()
        {
            foreach (SpriteRenderer sr in drawings)
            {
                sr.enabled = false;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            DHSharing.Instance.onBeforeSave -= HandleBeforeSave;
        }
    }
}
