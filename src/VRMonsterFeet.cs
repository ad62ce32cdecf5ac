/*
 * Spawns the FeetCollider prefab and, every physics step, sets its rigidbody velocities so that,
 * if nothing else acts on it, it reaches this object's position and rotation within one step.
 */
using UnityEngine;
using NewtonVR;

public class VRMonsterFeet : MonoBehaviour
{

    //Movable rigidbody object to represent monster's feet
    GameObject FeetCollider;

    public void Start()
    {

        //Instantiating FeetCollider object using Resources.Load() function.
        FeetCollider = Instantiate(Resources.Load("FeetCollider"), transform.position, transform.rotation) as GameObject;

        //Match the scale of this object
        FeetCollider.transform.localScale = transform.lossyScale;




    }


    public void FixedUpdate()
    {

        Vector3 DisplacementVector = transform.position - FeetCollider.transform.position;
        Quaternion DisplaceQuaternion = transform.rotation * Quaternion.Inverse(FeetCollider.transform.rotation);

        float angle;
        Vector3 axis;

        DisplaceQuaternion.ToAngleAxis(out angle, out axis);

        // ToAngleAxis gives 0 to 360 degrees, so 270 becomes -90, the shorter turn the other way.
        if (angle > 180)
        {
            angle -= 360;
        }


        Rigidbody FeetRigidBody = FeetCollider.GetComponent<Rigidbody>();

        if (angle != 0)
        {
            // The two fixedDeltaTime factors cancel, so this sets angle times axis.
            FeetRigidBody.angularVelocity = Time.fixedDeltaTime * angle * axis * (1 / Time.fixedDeltaTime);

        }


        FeetRigidBody.velocity = DisplacementVector * 1 / Time.fixedDeltaTime;


    }





}
