/*
 * When an accepted collider leaves, makes the target platform non-static and gives it a
 * Rigidbody2D so physics drops it, then deactivates this trigger.
 */
using UnityEngine;
using Zenrovan.FauxPhysics.Triggers;

public class FallingPlatformTrigger : Trigger
{
    [SerializeField] private GameObject target;

    protected override bool OnExit(Component collider)
    {
        if (base.OnExit(collider))
        {
            target.isStatic = false;
            target.AddComponent<Rigidbody2D>();
            gameObject.SetActive(false);
            return true;
        }
        else
        {
            return false;
        }
    }
}
