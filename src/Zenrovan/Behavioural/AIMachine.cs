using UnityEngine;
using System.Collections.Generic;
using System;

namespace Zenrovan.Behavioural
{
    public abstract class AIMachine : MonoBehaviour
    {
        #region Events

        /// <summary>
        /// Called when a memory is set, primarily used by the editor script library
        /// </summary>
        public event StateChanged onMemorySet;

        #endregion

        #region Variables

        [Tooltip("If we should debug this object")]
        [SerializeField]
        protected bool debug;

        protected Dictionary<string, object> memory = new Dictionary<string, object>();

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets a memory by key, converting it to the specified generic
        /// </summary>
        /// <typeparam name="T">The output type of the memory</typeparam>
        /// <param name="key">The memory key</param>
        public T GetMemory<T>(string key)
        {
            object output;

            if (!memory.TryGetValue(key, out output))
            {
                return default(T);
            }

            return (T)output;
        }

        /// <summary>
        /// Gets a memory by key, casting it to the specified type
        /// </summary>
        /// <param name="key">The memory key</param>
        /// <param name="type">The type to cast the memory to</param>
        /// <returns></returns>
        public object GetMemory(string key, Type type)
        {
            object output;

            if (!memory.TryGetValue(key, out output))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }

            return output;
        }

        /// <summary>
        /// Sets a memory for the state machine
        /// </summary>
        /// <typeparam name="T">The object type of the value</typeparam>
        /// <param name="key">The memory key</param>
        /// <param name="value">The value</param>
        public void SetMemory<T>(string key, T value)
        {
            if (memory.ContainsKey(key))
            {
                memory[key] = value;
            }
            else
            {
                memory.Add(key, value);
            }

            //Call onMemorySet if something is subscribed
            if (onMemorySet != null)
            {
                onMemorySet();
            }
        }

        /// <summary>
        /// Sets a bool to true, or creates it if it doesn't exist
        /// </summary>
        /// <param name="key">The key to create if it does not exist</param>
        public void SetBoolTrue(string key)
        {
            SetMemory(key, true);
        }

        /// <summary>
        /// Sets a bool to false, or creates it if it doesn't exist
        /// </summary>
        /// <param name="key">The key to create if it does not exist</param>
        public void SetBoolFalse(string key)
        {
            SetMemory(key, false);
        }

        /// <summary>
        /// Increments an int by 1, or creates it if it doesn't exist
        /// </summary>
        /// <param name="key">The key to create if it does not exist</param>
        public void IncrementInt(string key)
        {
            SetMemory(key, GetMemory<int>(key) + 1);
        }

        /// <summary>
        /// Decrements an int by 1, or creates it if it doesn't exist
        /// </summary>
        /// <param name="key">The key to create if it does not exist</param>
        public void DecrementInt(string key)
        {
            SetMemory(key, GetMemory<int>(key) - 1);
        }

        /// <summary>
        /// Clears the machine's memory 
        /// </summary>
        public void Reset()
        {
            memory.Clear();

            //Call onMemorySet if something is subscribed
            if (onMemorySet != null)
            {
                onMemorySet();
            }
        }
        #endregion
    }
}
