using System.Collections.Generic;
using DestroyIt;
using UnityEngine;

/// <summary>
/// An optional component you can add to objects that already have Destructible components to have them destroyed all at 
/// once instead of individually. Example uses: buildings where walls are Destructibles, furniture, trees.
/// </summary>
public class DestructionGroup : MonoBehaviour
{
    public bool Kinematic;  // If set to false it will become simulated after it collides with non-kinematic objects.
    public bool DisableKinematicOnBreak;    // Setting this to True will make the group detach from the ground and fall after the first component it is destroyed.
    private Rigidbody body;
    internal List<Destructible> Parts;
    internal List<Destructible> Checked;
    internal bool Destroyed;
    internal double NoSleepTime;        // How long to prevent the object from sleeping when it first is created..

    private List<Destructible> RemoveConnected; // Temporary lists to prevent recreation each time the object is destroyed.
    private List<Destructible> AlreadyRemoved;  // Severed pieces of a destroyed group will need to have their "ConnectedTo" list adjusted.


    private void Awake()
    {
        RemoveConnected = new List<Destructible>();
        AlreadyRemoved = new List<Destructible>();
        body = GetComponent<Rigidbody>();
        Parts = new List<Destructible>(gameObject.GetComponentsInChildren<Destructible>());
        foreach (Destructible part in Parts)    // Create connections to group members that are touching this part.
        {
            foreach (Destructible other in Parts)
            {
                if (other == part) continue;

                bool touching = false;
                foreach (Collider partcollider in part.GetComponentsInChildren<Collider>())
                {
                    foreach (Collider othercollider in other.GetComponentsInChildren<Collider>())
                    {
                        // Expand both sets of bounds the same so a gap between things being touching doesn't considered being separate objects.
                        Bounds partBounds = partcollider.bounds;
                        // Expand grows the total size, so each box gains 0.75 per side; pieces up
                        // to 1.5 units apart still count as touching.
                        partBounds.Expand(1.5f);
                        Bounds otherBounds = othercollider.bounds;
                        otherBounds.Expand(1.5f);

                        if (partBounds.Intersects(otherBounds))
                            touching = true;

                        if (touching)
                            break;
                    }

                    if (touching)
                        break;
                }
                
                // The intersection test is symmetric, so each touching pair links both ways and
                // ConnectedTo acts as an undirected graph.
                if (touching)
                    part.ConnectedTo.Add(other);
            }
        }

        bool connectedtoground = false;
        foreach (Destructible part in Parts)  // Make sure children have the "Destructible" layer and are parented to this group.
        {
            // Parts already on the RoadsDestructible layer keep it; every other part is moved to
            // Destructible.
            if (part.gameObject.layer != LayerMask.NameToLayer("RoadsDestructible"))
                part.gameObject.layer = LayerMask.NameToLayer("Destructible");
            part.transform.parent = transform;

            if (part.connectedToGround)
                connectedtoground = true;
        }

        if (connectedtoground)
            Kinematic = true;

            body.isKinematic = Kinematic;

        // Set the rigidbody's mass / center of mass by iterating through the child pieces
        Checked = new List<Destructible>();
        Vector3 massCenter = Vector3.zero;
        float totalmass = 0;
        int childcount = 0;

        foreach (Destructible p in GetComponentsInChildren<Destructible>())
        {
            if (p.MassCaculated == 0)
                p.CalculateMass();
            // This is a mass-weighted average of piece positions: masses 2 at x=0 and 6 at x=4
            // give a center at x=3.
            massCenter += p.gameObject.transform.position * p.MassCaculated;
            totalmass += p.MassCaculated;
            childcount++;
        }
        massCenter /= totalmass;
        body.centerOfMass = body.transform.InverseTransformPoint(massCenter);
        body.mass = totalmass;
        if (body.mass < 10f)
            body.mass = 10f;
    }


    // Rigidbodies sleep when they stop moving, we don't want that for kinematics objects or dynamic objects with outside forces effecting them.
    private void Update()
    {
        // For the first 3 seconds after a level loads, the body is held kinematic whatever
        // Kinematic says.
        if (Time.timeSinceLevelLoad < 3)
            body.isKinematic = true;    // Allow rigidbodies to settle the first few seconds.
        else
            body.isKinematic = Kinematic;

        if (body.IsSleeping())
            body.WakeUp();
    }

    public void BrokenPart(Destructible des)
    {
        if (DisableKinematicOnBreak)
        {
            Kinematic = false;
            foreach (Destructible p in Parts)
            {
                // The broken part no longer holds the group up.
                if (p.connectedToGround && p != des)
                    Kinematic = true;
            }
            body.isKinematic = Kinematic;
        }

        NoSleepTime = Time.time + 2;

        // The broken piece is removed from the group, so make sure none of group still has object in their "ConnectedTo" list.
        foreach (Destructible p in des.ConnectedTo)
            p.ConnectedTo.Remove(des);

        Parts.Remove(des);
        RemoveConnected.Clear();
        AlreadyRemoved.Clear();
        foreach (Destructible p in Parts)
        {
            // A part moved into an earlier split group already belongs to that group's connected
            // set, so it isn't searched again.
            if (AlreadyRemoved.Contains(p))  // Keep track of what was done so far
                continue;

            // This calculates what's separate from the main group. There are other ways to do this more efficiently, but keeping it psuedo-
            // simple for now so it's easier to understand and make changes to if you want.
            RemoveConnected.Clear();
            RemoveConnected.Add(p);
            foreach (Destructible q in Parts)
            {
                if (q == p)
                    continue;

                // Checked is the visited set for one search, so a search that isn't cleared would
                // treat earlier pieces as already rejected.
                Checked.Clear();

                if (IsConnected(p, q))  // Iterate through ConnectedTo lists to see if q is connected to p.
                    RemoveConnected.Add(q);
            }

            if (RemoveConnected.Count == Parts.Count)   // Nothing is severed
                return;

            // Create a new gameObject for a new group.
            GameObject g = new GameObject(gameObject.name + "-");
            // The Rigidbody has to exist before the DestructionGroup is added, because that
            // component's Awake reads it at once.
            Rigidbody rb = g.AddComponent<Rigidbody>();
            g.transform.position = transform.position;
            g.transform.rotation = transform.rotation;
            // Velocities are copied so the severed pieces keep moving the way the whole group was.
            rb.velocity = body.velocity;
            rb.angularVelocity = body.angularVelocity;
            rb.mass = body.mass;

            foreach (Destructible element in RemoveConnected)
            {
                AlreadyRemoved.Add(element);
                // Pieces are reparented before the DestructionGroup is added, so its Awake finds
                // them as children and builds its own Parts and mass.
                element.gameObject.transform.parent = g.transform;
            }
                

            DestructionGroup otherdg = g.AddComponent<DestructionGroup>();
            otherdg.NoSleepTime = Time.time + 2;
        }

        // After everything is done, destroy the old group
        Destroy(gameObject);
        Destroyed = true;
    }

    /// <summary>
    /// This is a depth-first search over ConnectedTo, with Checked as the visited set. Links always
    /// run both ways, so cycles exist, and Checked is what makes the search end.
    /// </summary>
    public bool IsConnected(Destructible A, Destructible B)
    {
        if (Checked.Contains(A))  // If element was already checked, and false, no need to recheck.
            return false;

        Checked.Add(A);

        if (A.ConnectedTo.Contains(B))
            return true;

        bool connected = false;
        foreach (Destructible p in A.ConnectedTo)
        {
            if (IsConnected(p, B))
                connected = true;
        }

        return connected;
    }

    public void OnCollisionEnter(Collision collision)
    {
        if (collision.contacts.Length > 0)  // This check could be unnecessary, but adding just in case.
        {
            for (int i = 0; i < Parts.Count; i++)
            {
                Destructible p = Parts[i];
                if (p == null)  // In the rare case another piece was destroyed in this update, if it was null, skip it..
                    continue;

                // This part of the group is the part we are looking for, fire its "OnCollisionEnter" to destroy that part of the group.
                if (p.GetComponent<Collider>() == collision.contacts[0].thisCollider)
                {
                    p.OnCollisionEnter(collision);
                    return;
                }
                    
                if (Destroyed)  // Nothing more to check
                    break;
            }
        }
    }
}
