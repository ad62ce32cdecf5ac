/*
 * Each physics step, pulls the rigidbodies inside this trigger toward SuckPosition with a force of
 * fixed size. Bodies are tracked from trigger enter to trigger exit, and bodies under a
 * DestructionGroup are never added.
 */
using UnityEngine;
using System.Collections.Generic;


public class AuraArea : MonoBehaviour
{
    public List<Rigidbody> AffectedObjects;
    public float ForceMag;

    //Position where the aura will suck towards
    public Transform SuckPosition;

    void OnTriggerEnter(Collider collidee)
    {
        // Duplicates are not checked, so a body that enters through several colliders gets one
        // entry per collider; the exit handler removes one entry for each collider that leaves.
        if (collidee.attachedRigidbody != null)
            if (collidee.GetComponentInParent<DestructionGroup>() == null)
            AffectedObjects.Add(collidee.attachedRigidbody);
    }

    void OnTriggerExit(Collider collidee)
    {
        if (AffectedObjects.Contains(collidee.attachedRigidbody))
        {
            AffectedObjects.Remove(collidee.attachedRigidbody);
        }
    }

    void FixedUpdate()
    {
        //Updates the rigid bodies inside the trigger
        //Makes them move towards this object
        for (int i = 0; i < AffectedObjects.Count; i++)
        {
            // If a body is destroyed while inside, its entry becomes null; it is skipped here but
            // stays in the list.
            if (AffectedObjects[i] != null)
            {
                // Normalizing makes the pull the same at any distance, and ForceMode.Acceleration
                // also ignores mass.
                Vector3 force = Vector3.Normalize(SuckPosition.position - AffectedObjects[i].transform.position) * ForceMag;
                AffectedObjects[i].AddForce(force, ForceMode.Acceleration);
            }
        }
    }
}
