/*
 * Pushes a body with a random impulse: sideways between -2 and 2, upward between 3 and 10.
 */
using UnityEngine;

public class Rigidbody2DExtension : MonoBehaviour
{
    public Rigidbody2D rigidbody2d;

    public void ApplyForce()
    {
        rigidbody2d.AddForce(new Vector2(Random.Range(-2f, 2f), Random.Range(3f, 10f)), ForceMode2D.Impulse);
    }
}
