/*
 * Moves the Rigidbody each physics step from the Horizontal and Vertical input axes, rotated into
 * the RTS camera's frame.
 */
using UnityEngine;

public class TornadoController : MonoBehaviour
{

    [System.NonSerialized]
    public Rigidbody rbody;
	
	
	//Movement
	[Header("Movement")]	
	public float moveSpeed;
	private Vector3 moveDirection = Vector3.zero;


	// Use this for initialization
	void Start () {
		rbody = GetComponent<Rigidbody> ();
		
	}
	
	void FixedUpdate () {
        moveDirection = new Vector3 (Input.GetAxis ("Horizontal"), 0, Input.GetAxis ("Vertical"));
		moveDirection = RtsCamera.Instance.transform.TransformDirection(moveDirection);
		var overallMoveModifier = moveDirection * moveSpeed;
		// Input sets only x and z; y keeps its current velocity, dropping any y the camera's tilt
		// added.
		rbody.velocity = new Vector3(overallMoveModifier.x, rbody.velocity.y, overallMoveModifier.z);
		
	}
}
