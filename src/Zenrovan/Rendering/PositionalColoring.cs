/*
 * Blends a material colour between closeColor and farColor every frame using two factors. The
 * first is how far this object is from target across the closeDistance to farDistance span. The
 * second is the angle between rotationTarget and pivot across the closeRotation to farRotation
 * span. The larger factor wins and can be bent by a power curve before Color.Lerp writes the
 * colour field. A factor stays 0 when its transforms are unset.
 */
using UnityEngine;

namespace Zenrovan.Rendering
{
    /// <summary>
    /// Handles the colour of a material based on how far an object is from the target or the rotation of the given object
    /// 
    /// can produce the effect of entering "the void" then transitioning into a black/white/empty pallete
    /// </summary>
    public class PositionalColoring : MonoBehaviour
    {
        [Tooltip("The material to change the color of")]
        [SerializeField]
        [Header("Material")]
        private Material mat;

        [Tooltip("The key for the color field on the material")]
        [SerializeField]
        private string field = "_Color";

        [Tooltip("The color tint to apply to the skybox when close")]
        [SerializeField]
        private Color closeColor;

        [Tooltip("The color tint to apply to the skybox when far")]
        [SerializeField]
        private Color farColor;

        [Tooltip("How we will fade the color")]
        [SerializeField]
        [Header("Graph")]
        private Graph fadeType;

        [Tooltip("The power of the fade curve")]
        [SerializeField]
        private float power = 1;

        [Tooltip("The target object that we are comparing position with")]
        [SerializeField]
        [Header("Position")]
        private Transform target;

        [Tooltip("The distance at which to apply full close color")]
        [SerializeField]
        private float closeDistance;

        [Tooltip("The distance at which to apply full far color")]
        [SerializeField]
        private float farDistance = 100;

        [Tooltip("The angle to show the close color")]
        [Header("Rotation")]
        [SerializeField]
        private float closeRotation;

        [Tooltip("The angle to show the far color")]
        [SerializeField]
        private float farRotation = 180;

        [Tooltip("The target to match the rotation of")]
        [SerializeField]
        private Transform rotationTarget;

        [Tooltip("The pivot to compare roation with")]
        [SerializeField]
        private Transform pivot;

        /// <summary>
        /// Both spans are cached in Awake, so changing the distance or angle settings during play
        /// does not change them.
        /// </summary>
        private float transitionDistance;

        private float angularTransitionDistance;

        private void Awake()
        {
            transitionDistance = farDistance - closeDistance;
            angularTransitionDistance = farRotation - closeRotation;
        }

        private void Update()
        {
            float distanceFactor = 0;
            float rotationFactor = 0;

            if (target)
            {
                float distance = Vector3.Distance(transform.position, target.position);

                // For example, with closeDistance 10 and farDistance 100, a distance of 55 gives
                // (55 − 10) / 90 = 0.5, and anything past 100 clamps to 1.
                distanceFactor = Mathf.Clamp01((distance - closeDistance) / transitionDistance);
            }
            if (rotationTarget && pivot)
            {
                float angle = Quaternion.Angle(rotationTarget.rotation, pivot.rotation);

                // Quaternion.Angle returns 0 to 180 degrees, so the default span of 0 to 180
                // covers every possible orientation.
                rotationFactor = Mathf.Clamp01((angle - closeRotation) / angularTransitionDistance);
            }

            // Whichever measure is further toward the far side decides the colour.
            float factor = Mathf.Max(rotationFactor, distanceFactor);

            // Only EXPONENTIAL reshapes the factor; any other fadeType leaves it linear. With
            // power 2, a factor of 0.5 becomes 0.25, which holds the close colour longer.
            if (fadeType == Graph.EXPONENTIAL)
            {
                factor = Mathf.Pow(factor, power);
            }

            mat.SetColor(field, Color.Lerp(closeColor, farColor, factor));
        }
    }
}
