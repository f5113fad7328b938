/*
 * An object that a Pool hands out and takes back. Kill deactivates it and puts it back under its pool,
 * so the pool can hand it out again; an object that came from no pool is destroyed instead.
 */
namespace Zenrovan.Generation
{
    /// <summary>
    /// An object that can be reused through a pool
    /// </summary>
    public class Poolable : CacheBehaviour
    {
        /// <summary>
        /// The pool this object belongs to, null if it came from none
        /// </summary>
        public Pool Pool { get; set; }

        /// <summary>
        /// Returns the object to its pool, or destroys it if it has none
        /// </summary>
        public void Kill()
        {
            if (Pool)
            {
                gameObject.SetActive(false);
                transform.SetParent(Pool.transform);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
