/*
 * Shared yield instructions for coroutines. One WaitForSeconds is kept per duration and handed to
 * every coroutine that waits that long; a WaitForSeconds holds no state of its own, so sharing it
 * is safe.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// Cached yield instructions, so coroutines do not allocate a new one on each wait
    /// </summary>
    public static class Yielder
    {
        /// <summary>
        /// Yielding this waits one frame
        /// </summary>
        public static readonly object NullYield = null;

        private static Dictionary<float, WaitForSeconds> waits = new Dictionary<float, WaitForSeconds>();

        /// <summary>
        /// Gets the shared wait for the given seconds
        /// </summary>
        /// <param name="seconds">The seconds to wait</param>
        public static WaitForSeconds Get(float seconds)
        {
            WaitForSeconds wait;
            if (!waits.TryGetValue(seconds, out wait))
            {
                wait = new WaitForSeconds(seconds);
                waits.Add(seconds, wait);
            }
            return wait;
        }
    }
}
