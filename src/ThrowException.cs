/*
 * Throws a plain System.Exception on demand, for testing error handling.
 */
using UnityEngine;

public class ThrowException : MonoBehaviour
{

	public void ManualException()
    {
        throw new System.Exception("Throw manual exception for testing.");
    }
}
