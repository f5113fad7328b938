/*
 * Makes this object follow a Transform supplied through ContextChanged, which accepts either a
 * GameObject or a Transform. Each LateUpdate, after other scripts have moved the target, the
 * position is either copied directly or chased by a fresh DOTween move on the required Rigidbody.
 * Until a supported context arrives, or after the target is destroyed, nothing moves.
 */
using DG.Tweening;
using UnityEngine;

namespace Zenrovan.Context
{
    [RequireComponent(typeof(Rigidbody))]
    public class ContextTargeter : MonoBehaviour, IContextListener
    {
        [Tooltip("If debug mode should be enabled")]
        [SerializeField] bool debug;

        public Transform Target { get; private set; }

        [Tooltip("If we should lerp towards the target")]
        [SerializeField] bool animateMovement;
        [Tooltip("The speed that we lerp to the target")]
        [SerializeField] float moveDuration = 1;

        private Rigidbody rBody;
        private Tweener tweener;


        private void Awake()
        {
            rBody = GetComponent<Rigidbody>();
        }

        private void LateUpdate()
        {
            if (!Target)
            {
                return;
            }

            if (animateMovement)
            {
                // Killing the previous tween before starting a new one keeps a single move
                // running; each frame restarts it from the current position toward the target's
                // latest position.
                tweener?.Kill();
                tweener = rBody.DOMove(Target.position, moveDuration);
            }
            else
            {
                //Transfer position
                transform.position = Target.position;
            }
        }

        public void ContextChanged(object obj)
        {
            if(obj is GameObject)
            {
                Target = ((GameObject)obj).transform;
            }
            else if(obj is Transform)
            {
                Target = (Transform)obj;
            }
            else
            {
                // Unsupported objects, including null, leave Target as it was.
                Debug.LogError("Context object " + obj + " is not supported by ContextTargeter");
            }
        }
    }
}
