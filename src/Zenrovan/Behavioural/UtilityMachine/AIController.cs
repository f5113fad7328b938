using UnityEngine;

namespace Zenrovan.Behavioural.UtilityMachine
{
    public abstract class AIController : Key
    {
        #region Static Keys

        private const string priorityKey = "Priority";
        private const string busyKey = "Busy";

        #endregion

        #region Protected Properties

        protected UtilityMachine machine;

        #endregion

        #region Variables

        [Tooltip("Multiplier used to make this behaviour run more often")]
        [SerializeField]
        protected int priorityMultiplier = 1;
        [Range(0.05f, 10f)]
        [Tooltip("The interval at which this controller will update")]
        [SerializeField]
        private float updateInterval = 1f;

        #endregion

        #region Public Methods

        /// <summary>
        /// Called by the machine to initialize this controller
        /// </summary>
        /// <param name="utilityMachine">The machine that spawned this</param>
        public void Initialize(UtilityMachine utilityMachine)
        {
            machine = utilityMachine;

            InitializeController();

            machine.StartCoroutine(UpdateLoop());
        }

        /// <summary>
        /// Gets the priority of this controller, as stored on the machine memory
        /// </summary>
        /// <returns></returns>
        public int GetPriority()
        {
            return machine.GetMemory<int>(GetType().ToString() + priorityKey);
        }

        /// <summary>
        /// Gets if the controller is busy, as stored on the machine memory
        /// </summary>
        /// <returns></returns>
        public bool IsBusy()
        {
            return machine.GetMemory<bool>(GetType().ToString() + busyKey);
        }

        /// <summary>
        /// Sets the controllers busy status
        /// </summary>
        /// <param name="busy">If the controller is busy</param>
        protected void SetBusy(bool busy)
        {
            machine.SetMemory(GetType().ToString() + busyKey, busy);
        }

        /// <summary>
        /// Set the priority of this controller
        /// </summary>
        /// <param name="priority">The priority level</param>
        protected void SetPriority(int priority)
        {
            machine.SetMemory(GetType().ToString() + priorityKey, priority);
        }

        /// <summary>
        /// Attempt to lock this object
        /// </summary>
        /// <param name="obj">The object to lock</param>
        /// <returns>If the lock was created successfully</returns>
        protected bool TryLock(object obj)
        {
            if (!HasLock(obj))
            {
                return machine.LockObject(this, obj);
            }
            return true;
        }

        /// <summary>
        /// Check if this controller has a lock on the object
        /// </summary>
        /// <param name="obj">The object to check if locked</param>
        protected bool HasLock(object obj)
        {
            return machine.HasLock(this, obj);
        }

        /// <summary>
        /// Get a needed components from the machine, logging an error if not found
        /// </summary>
        /// <typeparam name="T">The component type</typeparam>
        /// <param name="component">The component reference</param>
        protected void GetComponent<T>(out T component)
        {
            component = machine.GetComponent<T>();
            if (component == null)
            {
                Debug.LogError("AI Utility Machine on " + machine.name + " does not contain component of type " + typeof(T) + ", so " + GetType().Name + " AI Controller will not work");
            }
        }

        /// <summary>
        /// Get a needed components from the machine, logging an error if not found
        /// </summary>
        /// <typeparam name="T">The component type</typeparam>
        /// <param name="component">The component reference</param>
        protected void GetComponents<T>(out T[] components)
        {
            components = machine.GetComponents<T>();
            if (components.Length == 0)
            {
                Debug.LogError("AI Utility Machine on " + machine.name + " does not contain component of type " + typeof(T) + ", so " + GetType().Name + " AI Controller will not work");
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The loop that updates this controller
        /// </summary>
        System.Collections.IEnumerator UpdateLoop()
        {
            while (true)
            {
                UpdateController();

                yield return new WaitForSeconds(updateInterval);
            }
        }
        #endregion

        #region Abstract Methods

        public abstract void LostLock(object obj);

        protected abstract void InitializeController();

        protected abstract void UpdateController();

        #endregion
    }
}
