/*
 * Makes a person inside a building react to threats and die with the building. Start picks as
 * Ground a destructible collider under the same root that overlaps this person. Update then clears
 * fear once its timer runs out and kills the person when that Ground is destroyed. It also scares
 * the person when a VR hand comes close or a scary player is within scare distance.
 */
using UnityEngine;

using DestroyIt;

public class InBuilding : MonoBehaviour {
    private Animator _anim;

    public float NextRandomDest = 0f;
    public float ScaredOffTime = 0f;
    Person Person;

    public Vector3 target;
    public Vector3 StartPosition;

    public GameObject Ground;

    public float scareDistance = 10;

    public float runSpeed = 3.5F;
    public float turningSpeed = 5.0F;

    // Use this for initialization
    void Start() {
        Person = GetComponent<Person>();
        _anim = GetComponentInChildren<Animator>();
        StartPosition = transform.position;

        // Only colliders with a Destructible count, and the last one whose bounds overlap any of
        // this person's colliders becomes Ground.
        var grounds = transform.root.GetComponentsInChildren<Collider>();
        foreach (var ground in grounds) {
            if (ground.GetComponent<Destructible>() == null) {
                continue;
            }

            Collider[] colliders = transform.GetComponentsInChildren<Collider>();
            foreach (var collider in colliders) {
                if (ground.bounds.Intersects(collider.bounds)) {
                    Ground = ground.gameObject;
                }
            }
        }
    }

    // Update is called once per frame
    void Update() {
        if (Person.dead) {
            return;
        }

        // Fear ends after the time set when scared: a hand scare at 12 seconds lasts until past
        // 17, and a player scare at 12 lasts until past 20.
        if (Person.scared && ScaredOffTime < Time.timeSinceLevelLoad) {
            Person.scared = false;
        }

        if (Ground != null && Ground.GetComponent<Destructible>() != null && Ground.GetComponent<Destructible>().IsDestroyed) {
            Person.Die();
        }

        if (Engine.Instance.GameType == GameType.VR) {
            if (!Person.scared) {
                if (MaxVR_Hand.Instances != null) {
                    foreach (var hand in MaxVR_Hand.Instances) {
                        if (hand != null) {
                            var dis = Vector3.Distance(hand.transform.position, transform.position);

                            // Any live hand within 15 units sets the 5-second timer and screams,
                            // and each close hand in the same frame repeats this.
                            if (dis < 15) {
                                Person.scared = true;
                                ScaredOffTime = Time.timeSinceLevelLoad + 5;
                                Person.PlayScream();
                            }
                        }
                    }
                }
            }
            else {
                if (MaxVR_Hand.Instances != null) {
                    foreach (var hand in MaxVR_Hand.Instances) {
                        if (hand != null) {
                            var direction = hand.transform.position - transform.position;


                            // This runs once for every live hand, so with two hands both turns
                            // happen in one frame.
                            Person.RotateTowards(Vector3.Normalize(direction));
                        }
                    }
                }
            }
        }
        else {
            // The player is looked up by tag every frame, and this path plays no scream.
            GameObject player = GameObject.FindGameObjectWithTag("PlayerControlled");

            if (!Person.scared && player != null && player.GetComponent<Entity>().IsScary && Walker.CheckScareDistance(player.transform.position, transform.position)) {
                Person.scared = true;
                ScaredOffTime = Time.timeSinceLevelLoad + 8;
            }
        }
    }
}
