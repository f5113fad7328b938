/*
 * Utility controller that keeps the machine walking to random nearby points while it holds the
 * lock on the machine's movement component. Each update it claims the lock if it lacks it and
 * picks a point, or picks a new point once the current move has ended. Losing the lock to a
 * higher-priority controller stops the movement.
 */
using System;
using UnityEngine;
using Zenrovan.Navigation;

namespace Zenrovan.Behavioural.UtilityMachine
{
    [CreateAssetMenu(menuName = "Scriptable Object/AI Controller/Wander")]
    public class Wander : AIController
    {
        #region Variables

        [SerializeField]
        [Tooltip("The min and max range of each movement")]
        private Vector2 range = new Vector2(10f, 20f);
        
        private const int WANDER_PRIORITY = 1;

        private IMovement movement;

        #endregion

        #region Abstract Methods

        public override void LostLock(object obj)
        {
            var movement = machine.GetComponent<IMovement>();
            movement.Stop();
        } 

        #endregion

        #region Protected Methods

        protected override void UpdateController()
        {
            if (!HasLock(movement))
            {
                if (TryLock(movement))
                {
                    SetRandomTarget(movement);
                }
            }
            else if (!movement.Moving)
            {
                SetRandomTarget(movement);
            }
        }
        protected override void InitializeController()
        {
            SetPriority(priorityMultiplier);
            movement = machine.GetComponent<IMovement>();
            if (movement == null)
            {
                Debug.LogError("AI Utility Machine on " + machine.name + " does not contain a IMovement component, so Wander AI Controller will not work");
            }
        } 
        #endregion

        #region Private Methods

        private void SetRandomTarget(IMovement movement)
        {
            // A random flat direction scaled to a length between range.x and range.y, so with the
            // default 10 to 20 the point lands 10 to 20 units away on the horizontal plane, at the
            // machine's height.
            Vector2 dir = UnityEngine.Random.insideUnitCircle.normalized * UnityEngine.Random.Range(range.x, range.y);

            movement.Move(new Target(machine.transform.position + new Vector3(dir.x, 0f, dir.y)));
        } 
        #endregion
    }
}
