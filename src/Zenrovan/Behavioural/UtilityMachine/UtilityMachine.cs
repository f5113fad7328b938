using UnityEngine;
using System.Collections.Generic;

namespace Zenrovan.Behavioural.UtilityMachine
{
	public class UtilityMachine : AIMachine
	{
        #region Variables

        [Tooltip("The high level states that will have overall control on this AI")]
        [SerializeField]
        private AIController[] controllers;

        private Dictionary<object, AIController> lockedComponents = new Dictionary<object, AIController>();

        #endregion

        #region Public Methods

        private void Start()
        {
            for (int i = 0; i < controllers.Length; i++)
            {
                controllers[i] = Instantiate(controllers[i]);
                controllers[i].Initialize(this);
            }
        }

        private void OnDestroy()
        {
            for (int i = 0; i < controllers.Length; i++)
            {
                Destroy(controllers[i]);
            }
        }

        /// <summary>
        /// Lock an object to a controller
        /// </summary>
        /// <param name="controller">The calling controller</param>
        /// <param name="obj">The object to lock</param>
        /// <returns>If the lock was created successfully</returns>
        public bool LockObject(AIController controller, object obj)
        {
            if (!lockedComponents.ContainsKey(obj))
            {
                lockedComponents.Add(obj, controller);
                return true;
            }
            else
            {
                return TryOverrideLockedComponent(controller, obj);
            }
        }

        /// <summary>
        /// See if a controller has a lock on an object
        /// </summary>
        /// <param name="controller">The calling controller</param>
        /// <param name="obj">The object to lock</param>
        /// <returns></returns>
        public bool HasLock(AIController controller, object obj)
        {
            return lockedComponents.ContainsKey(obj) && lockedComponents[obj] == controller;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Try to override an already locked component, depending on what the current priority of the controller is
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool TryOverrideLockedComponent(AIController controller, object obj)
        {
            AIController currentlocker = lockedComponents[obj];

            if (controller.GetPriority() > currentlocker.GetPriority())
            {
                currentlocker.LostLock(obj);
                lockedComponents[obj] = controller;
                return true;
            }

            return false;
        }
        #endregion
    }
}
