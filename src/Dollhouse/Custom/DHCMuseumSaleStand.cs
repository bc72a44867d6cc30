/*
 * Cycles a sale sign from 10% to 90% in steps of ten per press. In Start, the 3D text is drawn on
 * the S_INTERACTIVE sorting layer at order 13.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Custom
{
    public class DHCMuseumSaleStand : DHInteractive
    {
        public int sale;
        public TextMesh salePercentage3D;

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);
            sale += 10;
            // From 90 a press makes 100, which becomes 10, so the sign wraps to 10%. The text uses
            // integer division, so a sale of 15 shows 10%.
            if (sale >= 100)
            {
                sale = sale / 10;
            }
            salePercentage3D.text = (sale / 10).ToString() + "0%";
        }

        private void Start()
        {

            salePercentage3D.GetComponent<MeshRenderer>().sortingLayerName = "S_INTERACTIVE";
            salePercentage3D.GetComponent<MeshRenderer>().sortingOrder = 13;
        }
    }
}
