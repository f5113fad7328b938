/*
 * Runs work handed over from other threads on the main thread. InvokeAsync only queues, so any
 * thread may call it; Update runs what is queued. The scene's Dispatcher sets Instance.
 */
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// Runs actions queued from any thread in the main thread's Update
    /// </summary>
    public class Dispatcher : MonoBehaviour
    {
        public static Dispatcher Instance { get; private set; }

        private ConcurrentQueue<Action> actions = new ConcurrentQueue<Action>();

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Queues the action to run on the main thread
        /// </summary>
        public void InvokeAsync(Action action)
        {
            actions.Enqueue(action);
        }

        private void Update()
        {
            Action action;
            while (actions.TryDequeue(out action))
            {
                action();
            }
        }
    }
}
