/*
 * Moves the target transform onto a guide anchor of the current UI, and can resize the target's
 * widget to that anchor's bounds.
 */
using UnityEngine;
using MenuGuideUI;

namespace MenuGuideUI
{
    public class LocatedAtGuideAction : BaseAction
    {
        [SerializeField]
        Transform target;
        [SerializeField]
        bool sizeCopy;
        [SerializeField]
        int index;

        public override Coroutine DoAction()
        {
            Transform targetPoint = MainSystem.ui.current.GetGuideAnchorPoint(index);
            DoActionDetail(targetPoint);
            return null;
        }

        private void DoActionDetail(Transform point)
        {
            if (sizeCopy)
            {
                Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(point);

                UIWidget widget = target.GetComponent<UIWidget>();
                if (null != widget)
                {
                    // The bounds are measured in the current UI's space, and the size goes to
                    // world space and then to main UI local space. As a Vector3 it becomes a
                    // Vector4 with w = 0, so only rotation and scale apply, not translation.
                    Vector3 convertedSize = MainSystem.ui.main.transform.worldToLocalMatrix * (MainSystem.ui.current.transform.localToWorldMatrix * new Vector3(bounds.size.x, bounds.size.y, 0f));

                    // Convert.ToInt32 rounds to the nearest integer, and halves go to the even
                    // neighbour.
                    widget.width = System.Convert.ToInt32(convertedSize.x);
                    widget.height = System.Convert.ToInt32(convertedSize.y);
                }
            }

            if (null != point)
            {
                target.position = point.position;
            }
        }
    }
}
