using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Start and Update read Person without a null check, so the component must be present.
/// </summary>
[RequireComponent(typeof(Person))]
public class Walker : MonoBehaviour
{  
    public int walkSpeed = 2;     //speed when walking
    public float runSpeed = 3.5f;   //speed when scared
    public float scareDistance = 10f;
    public bool Stationary = false;
    private Animator _anim;	//character animator component
    internal CharacterController controller;   //charactercontroller component
    private bool stoppedAtLight = false; //are we stopped at a traffic light
    private Walkway currentWalkway; //reference to the current walkway we're walkin on
    public float NextRandomDest = 0;
    public float ScaredOffTime;
    public float ScaredNextDirection = 0;
    public Vector3 ScaredLastDirection;
    public float speed;
    private Person Person;

    public PedestrianNode startNode;        //starting node
    public PedestrianNode currentNode;      //current destination
    private PedestrianGraph graph;            //links both nodes

    private float elapsed;
    private List<PedestrianNode> VisitedNodes;

    void Start()
    {
        VisitedNodes = new List<PedestrianNode>();
        _anim = GetComponentInChildren<Animator>();
        Person = GetComponent<Person>();

        graph = FindObjectOfType<PedestrianGraph>();
        
        controller = GetComponentInChildren<CharacterController>();
        
        // Stationary walkers get one forward move and never take a path node here.
        if (Stationary)
        {
            controller.SimpleMove(transform.forward * walkSpeed);
        }

        else
        {
            currentNode = Engine.Instance.GetClosestNode(transform.position);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Person.dead)
        {
            return;
        }

        // Retried every frame until a node is found; startNode keeps the first node found and is
        // never overwritten.
        if (currentNode == null)
        {
            currentNode = Engine.Instance.GetClosestNode(transform.position);

            if (currentNode != null && startNode == null)
            {
                startNode = currentNode;
            }
        }

        if (Stationary)
        {
            // Stationary walkers creep forward between 1 and 2 s, stop between 2 and 3 s, and are
            // not moved after 3 s.
            if (Time.timeSinceLevelLoad > 1 && Time.timeSinceLevelLoad < 2)
            {
                controller.SimpleMove(transform.forward * 0.5f);// not so jerky
            }

            else if (Time.timeSinceLevelLoad > 2 && Time.timeSinceLevelLoad < 3)
            {
                controller.SimpleMove(Vector3.zero);    //sudden freeze
            }
        }

        GameObject target = null;
        bool closeToTarget = false;
        bool inScareDistance = false;
        if (RtsCamera.Instance != null && RtsCamera.Instance.FollowTarget != null)
        {
            target = RtsCamera.Instance.FollowTarget.gameObject;
            inScareDistance = CheckScareDistance(target.transform.position, transform.position);
            // A true radius, unlike the square test in CheckScareDistance: an offset of (9,0,9) is
            // in scare distance but not close.
            closeToTarget = Vector3.Distance(target.transform.position, transform.position) < 10f;
        }
        
        // Being on fire keeps a walker scared past its timer; on calming down it rejoins the path
        // at the nearest node.
        if (Person.scared && !Person.OnFire && ScaredOffTime < Time.timeSinceLevelLoad)
        {
            Person.scared = false;
            currentNode = Engine.Instance.GetClosestNode(transform.position);

            if (Person.ShootWhenScared)
            {
                Person.SetShooting(false);
            }
        }

        // Eases 10% toward the target each frame: from 0 toward walkSpeed 2 gives 0.2, then 0.38.
        speed = CalculateSpeed();

        if (stoppedAtLight && !Person.scared && currentWalkway != null) //if we're stopped at a light on a current walkway, and not scared
        {
            // Applied after easing, so after a green light the walker speeds up again from rest.
            speed = 0;

            if (currentWalkway.TrafficLightColour != TrafficLight.Red) //so the lights changed to green, the car will have stopped by now. so walk
            {
                stoppedAtLight = false;
                currentWalkway = null;
            }
        }

        if (Person.scared && target != null)
        {
            if (Person.ShootWhenScared && !target.GetComponent<Entity>().NoShootingAt)   //if we're shooting at the player
            {
                var relativePos = target.transform.position - transform.position;
                var moveDirection = Vector3.Normalize(relativePos);
                ScaredLastDirection = moveDirection;
                Person.RotateTowards(ScaredLastDirection);
                if (!closeToTarget) //if we're not close to the player
                {
                    controller.SimpleMove(ScaredLastDirection * speed); //move forward to target
                }
            }
            else if (inScareDistance)
            {                   
                // ScaredNextDirection is pushed 3 s ahead on every scared frame below, so a flee
                // node is picked only after a gap of more than 3 s; otherwise the last direction
                // is kept.
                if (ScaredNextDirection < Time.timeSinceLevelLoad)  //if we need a new destination, get a new node to run away to
                {
                    var relativePos = transform.position - target.transform.position;
                    var moveDirection = Vector3.Normalize(relativePos);

                    var node = Engine.Instance.GetScaredNodeDirection(transform.position, moveDirection, 5f, 75f);

                    ScaredLastDirection = Vector3.Normalize(node.transform.position - transform.position);
                }
                
                controller.SimpleMove(ScaredLastDirection * speed);
                Person.RotateTowards(ScaredLastDirection);
            }

            ScaredNextDirection = Time.timeSinceLevelLoad + 3; //new direction in 3 seconds
        }

        else if (currentNode != null && !Stationary)    //cruise round the path
        {
            Vector3 dirToNode = Vector3.Normalize(currentNode.transform.position - transform.position); //once we have our destination, move us in that node direction

            controller.SimpleMove(dirToNode * speed); //move us in that direction

            Person.RotateTowards(dirToNode); //rotate us towards the node we are moving to

            var difference = (currentNode.transform.position - transform.position);

            // Arrival ignores height: within 1 unit on both x and z.
            if (Mathf.Abs(difference.x) < 1f && Mathf.Abs(difference.z) < 1f)
            {
                //find us the next node towards the end node
                var nextNode = currentNode;

                // Up to 20 random picks to find an unvisited neighbour; after 20 misses the
                // history is cleared and the last pick is used. A node with no neighbours throws
                // here, since Random.Range(0, 0) returns 0.
                for (int i = 0; i < 20; i++)
                {
                    nextNode = currentNode.Neighbours[UnityEngine.Random.Range(0, currentNode.Neighbours.Count)].GetComponent<PedestrianNode>();
                    
                    if (!VisitedNodes.Contains(nextNode))
                        break;
                    if (i == 19)
                    {
                        VisitedNodes.Clear();
                    }
                }
                
                VisitedNodes.Add(nextNode);

                // A red Walkway between this node and the next holds the walker until it turns green.
                foreach (Walkway walkway in FindObjectsOfType<Walkway>())
                {
                    if (walkway.TrafficLightColour == TrafficLight.Red && ((walkway.PedestrianNode1 == currentNode && walkway.PedestrianNode2 == nextNode) || (walkway.PedestrianNode2 == currentNode && walkway.PedestrianNode1 == nextNode)))
                    {
                        stoppedAtLight = true;
                        currentWalkway = walkway;
                    }
                }

                currentNode = nextNode; //set it as our current node, and carry on
            }
        }
        
        // Sum of horizontal speeds: velocity (1.5, 0, 2) gives 3.5.
        float speedComponent = Mathf.Abs(controller.velocity.x) + Mathf.Abs(controller.velocity.z);

        // Scared walkers use the requested speed, so they run in the animation even when blocked.
        if (Person.scared)
        {
            speedComponent = speed;
        }

        if (Person.ShootWhenScared && closeToTarget)
        {
            speedComponent = 0;
        }

        _anim.SetFloat("Speed_f", speedComponent); //set the animation ot be running if we're moving at all
        
        // Only ever set to true here.
        if (Person.OnFire)
        {
            _anim.SetBool("OnFire", true);
        }

        if (Engine.Instance.GameType == GameType.VR)
        {
            if (MaxVR_Hand.Instances != null)
            {
                for (int i = 0; i < MaxVR_Hand.Instances.Count; i++)
                {
                    MaxVR_Hand hand = MaxVR_Hand.Instances[i];

                    // Re-triggers every frame while a hand is within 15 units, extending the 5 s
                    // timer and screaming again.
                    if (hand != null && Vector3.Distance(hand.transform.position, transform.position) < 15)
                    {
                        Person.scared = true;
                        ScaredOffTime = Time.timeSinceLevelLoad + 5;
                        Person.PlayScream();
                    }
                }
            }
        }
        
        else if (RtsCamera.Instance != null && !Person.scared && RtsCamera.Instance.FollowTarget != null && RtsCamera.Instance.FollowTarget.gameObject != null && target.GetComponent<Entity>().IsScary) //if we're not scared, and the game camera is not null, and the game camera has a follow target, and the target is a player
        {
            // Checked only while not scared, so the 8 s timer is not extended by staying near.
            if (inScareDistance)    //if we're withing the scare distance of the player
            {
                Person.scared = true;
                ScaredOffTime = Time.timeSinceLevelLoad + 8;  //we're scared for the next 8 seconds
                Person.PlayScream();
            }
        }

        // Shooting follows the 10-unit radius: on inside it, off outside it, and always off for
        // NoShootingAt targets.
        if (Person.ShootWhenScared)
        {
            if (target != null && target.GetComponent<Entity>().NoShootingAt)
            {
                Person.SetShooting(false);
            }
            else if (Person.IsShooting && !closeToTarget)
            {
                Person.SetShooting(false);
            }
            else if (!Person.IsShooting && closeToTarget)
            {
                Person.SetShooting(true);
            }
        }
    }

    /// <summary>
    /// A 20-by-20 square on x and z, so corners reach about 14.1 units.
    /// </summary>
    public static bool CheckScareDistance(Vector3 threatPosition, Vector3 ownPosition)
    {
        //the range of the scare distance is 10f

        if ((Mathf.Abs(threatPosition.x - ownPosition.x) < 10) && (Mathf.Abs(threatPosition.z - ownPosition.z) < 10)) //if we're close to the player
        {
            return true;
        }

        return false;
    }

    public float CalculateSpeed()
    {
        return Mathf.Lerp( speed, Person.scared ? runSpeed : walkSpeed, 0.1f);
    }
}
