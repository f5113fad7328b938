using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace Zenrovan.UserInput {

    /// <summary>
    /// A relative filter that has a direction to check the pointer event from
    /// </summary>
    [CreateAssetMenu(menuName = "Scriptable Object/Filter/Pointer Positional Filter")]
    public class PointerPositionalFilter : PointerFilter {

        [Tooltip("The direction the pointer must be from the bounds to trigger the event")]
        [SerializeField]
        public Direction2D pointerDirectionFromBounds;

        /// <summary>
        /// Checks if the filter unblocks the waterfall
        /// </summary>
        /// <returns></returns>
        public override bool Check(GameObject gameObject) {
            //Get the rect transform from the gameObject
            RectTransform rectTransform = gameObject.GetComponent<RectTransform>();

            //If we don't have a valid rect transform
            if (!rectTransform) {
                return false;
            }

            //Check the proper direction
            switch (pointerDirectionFromBounds) {
                case Direction2D.UP:
                    //Convert the mouse point to local space and check if it is above the y max of the rect
                    if (rectTransform.InverseTransformPoint(CrossPlatformInputManager.mousePosition).y < rectTransform.rect.yMax) {
                        return false;
                    }
                    break;
                case Direction2D.DOWN:
                    //Convert the mouse point to local space and check if it is below the y min of the rect
                    if (rectTransform.InverseTransformPoint(CrossPlatformInputManager.mousePosition).y > rectTransform.rect.yMin) {
                        return false;
                    }
                    break;
                case Direction2D.LEFT:
                    //Convert the mouse point to local space and check if it is left of the x min of the rect
                    if (rectTransform.InverseTransformPoint(CrossPlatformInputManager.mousePosition).x > rectTransform.rect.xMin) {
                        return false;
                    }
                    break;
                case Direction2D.RIGHT:
                    //Convert the mouse point to local space and check if it is right of the x max of the rect
                    if (rectTransform.InverseTransformPoint(CrossPlatformInputManager.mousePosition).x < rectTransform.rect.xMax) {
                        return false;
                    }
                    break;
            }

            return base.Check(gameObject);
        }


    }
}
