/*
 * When the base trigger accepts an entering collider, pushes that object's Rigidbody2D, which it
 * must have, by springForce; triggerOnceOnly then disables this collider.
 */
using UnityEngine;
using Zenrovan.FauxPhysics.Triggers;

public class SpringFloorTrigger : Trigger
{
    [SerializeField] private Vector2 springForce;
    [SerializeField] private bool triggerOnceOnly;

    protected override bool OnEnter(Component collider)
    {
        if (base.OnEnter(collider))
        {
            collider.GetComponent<Rigidbody2D>().AddForce(springForce);
            if (triggerOnceOnly)
            {
                GetComponent<Collider2D>().enabled = false;
            }
            return true;
        }
        else
        {
            return false;
        }
    }
}
