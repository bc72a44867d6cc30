using Dollhouse.Core;
using Dollhouse.Custom;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Dollhouse.Custom.Grandparents
{
    public class DHCGrandparentsCassetteAntena : DHInteractive
    {
        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
        }

        protected override void OnPointerDrag(object sender, Vector2 position)
        {
            Vector2 vector = ((DHClickableObject)sender).PointerPosition - (Vector2)this.rotateThis.position;
            float num = -Mathf.Rad2Deg * Mathf.Atan2(vector.x, vector.y);
            if (num < this.minimumAngle)
            {
                num = this.minimumAngle;
            }
            else if (num > this.maximumAngle)
            {
                num = this.maximumAngle;
            }
            this.rotateThis.localEulerAngles = new Vector3(0f, 0f, num);
        }

        private void Start()
        {
        }

        public Transform rotateThis;

        public float minimumAngle;

        public float maximumAngle;
    }
}
