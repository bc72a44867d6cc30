/*
 * Tapping this hose piece swaps it for a draggable coiled hose that is attached straight to the
 * pointer, and hides the full hose and the hose end. Each reference is optional and touched only
 * when assigned. The object then deactivates itself, so it handles one tap per activation.
 */
using Dollhouse.Core;
using Dollhouse.Custom;
using UnityEngine;

namespace Dollhouse.Custom.Grandparents
{
    public class DHCGrandparentsAddHoseToPointer : DHInteractive
    {
        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            if (base.gameObject.activeSelf)
            {
                if (this.hoseCircle.IsAssigned())
                {
                    this.hoseCircle.Target.SetActive(true);
                    // The tap position is handed to the camera manager so dragging starts from
                    // where the pointer went down.
                    ManagerSingleton<DHCameraManager>.Instance.SetDraggable(this.GetObject<DHClickableObject>(), this.hoseCircle.Target.GetComponent<DHDraggableObject>(), postition);
                }
                if (this.hoseFull.IsAssigned())
                {
                    this.hoseFull.Target.SetActive(false);
                }
                if (this.hoseEnd.IsAssigned())
                {
                    this.hoseEnd.Target.SetActive(false);
                }
                base.gameObject.SetActive(false);
            }
        }

        public RGameObject hoseCircle;

        public RGameObject hoseFull;

        public RGameObject hoseEnd;
    }
}
