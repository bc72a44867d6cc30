/*
 * A press toggles the top sprite between a -10.5 degree tilt around z and level; the sound plays
 * only when it opens.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEActionBoard : DHInteractive
    {
        public SpriteRenderer topSprite;
        bool isOpen = false;
        public AudioClip sound;
        protected override void OnPointerUp(object sender, Vector2 position)
        {

        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            if (!isOpen)
            {
                topSprite.transform.localEulerAngles = new Vector3(0, 0, -10.5f);
                isOpen = true;
                ManagerSingleton<DHSoundManager>.Instance.Play(sound, 1, 0, false, false, null);
            }
            else
            {
                topSprite.transform.localEulerAngles = new Vector3(0, 0, 0);
                isOpen = false;
            }
        }
    }
}
