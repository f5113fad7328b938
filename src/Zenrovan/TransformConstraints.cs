/*
 * Clamps this object's own position, world or local, into per-axis ranges once per frame, in the
 * update loop selected by updateMethod. The target field only gates the work: nothing runs while
 * it is unset, but it is never read otherwise. After clamping, a nonzero elasticity pushes any
 * value that lies within stretchDistance of a limit back toward the middle.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace Zenrovan
{
    /// <summary>
    /// Keeps the transform in the constraint bounds
    /// </summary>
    public class TransformConstraints : MonoBehaviour {

        [Tooltip("The target to constrain movement from")]
        [SerializeField]
        [Header("General")]
        private Transform target;

        [Tooltip("The update method to use")]
        [SerializeField]
        private UpdateMethod updateMethod;

        [Tooltip("If we should use the local position")]
        [SerializeField]
        [Header("Position")]
        private bool useLocalPosition;

        [Tooltip("The axis for position to match")]
        [SerializeField]
        private AxisToggle positionAxis;

        /// <summary>
        /// x holds the minimum and y the maximum, as passed to Mathf.Clamp.
        /// </summary>
        [Tooltip("The restraint on the x axis")]
        [SerializeField]
        private Vector2 xPositionConstraint;

        [Tooltip("The restraint on the y axis")]
        [SerializeField]
        private Vector2 yPositionConstraint;

        [Tooltip("The restraint on the y axis")]
        [SerializeField]
        private Vector2 zPositionConstraint;

        [Header("Rotation (Not Implemented)")]
        [Tooltip("The axis for rotation to match")]
        [SerializeField]
        private RotationAxisToggle rotationAxis;

        [Tooltip("The scale axis to match")]
        [SerializeField]
        [Header("Scale (Not Implemented)")]
        private AxisToggle scaleAxis;

        [SerializeField]
        [Tooltip("The stretchiness of the rubberbanding movement")]
        [Header("Position Stretching")]
        private float elasticity = 2;

        [SerializeField]
        [Tooltip("The padding at the end of the constraints")]
        private float stretchDistance = 0.5f;

        private void Update() {
            if(target && updateMethod == UpdateMethod.UPDATE) {
                ClampPosition();
                ClampRotation();
                ClampScale();
            }
        }

        private void FixedUpdate() {
            if(target && updateMethod == UpdateMethod.FIXED_UPDATE) {
                ClampPosition();
                ClampRotation();
                ClampScale();
            }
        }

        private void LateUpdate() {
            if(target && updateMethod == UpdateMethod.LATE_UPDATE) {
                ClampPosition();
                ClampRotation();
                ClampScale();
            }
        }

        private void ClampPosition() {
            Vector3 position = useLocalPosition ? transform.localPosition : transform.position;
            // Axes switched off in positionAxis keep their current value.
            float x = positionAxis.x ? Mathf.Clamp(position.x, xPositionConstraint.x, xPositionConstraint.y) : position.x;
            float y = positionAxis.y ? Mathf.Clamp(position.y, yPositionConstraint.x, yPositionConstraint.y) : position.y;
            float z = positionAxis.z ? Mathf.Clamp(position.z, zPositionConstraint.x, zPositionConstraint.y) : position.z;

            //Should not try to evaluate stretch if it is not being used
            if(elasticity != 0) {
                // Stretch receives the already clamped value. For a range of (0, 10), a
                // stretchDistance of 0.5 and an elasticity of 2, a value of 9.8 becomes 7.8, and a
                // value of 3 is left alone.
                x = positionAxis.x ? Stretch(x, xPositionConstraint.x, xPositionConstraint.y, elasticity, stretchDistance) : position.x;
                y = positionAxis.y ? Stretch(y, yPositionConstraint.x, yPositionConstraint.y, elasticity, stretchDistance) : position.y;
                z = positionAxis.z ? Stretch(z, zPositionConstraint.x, zPositionConstraint.y, elasticity, stretchDistance) : position.z;
            }

            if(useLocalPosition) {
                transform.localPosition = new Vector3(x, y, z);
            }
            else {
                transform.position = new Vector3(x, y, z);
            }
        }

        private void ClampRotation() {

        }

        private void ClampScale() {

        }

        private float Stretch(float value, float minValue, float maxValue, float elasticity, float stretchDistance) {
            // The upper limit is checked first, so in a range narrower than twice stretchDistance,
            // values are always pushed down.
            if(value + stretchDistance > maxValue) {
                value = value - elasticity;
            }
            else if(value - stretchDistance < minValue) {
                value = value + elasticity;
            }
            return value;
        }
    }
}
