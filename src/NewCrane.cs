/*
 * Rotates a crane's body and arm from player input while the RTS camera follows it and redraws its
 * cable line between joint anchors every frame. On the owning entity's death, it drops the load by
 * zeroing joint break forces.
 */
using UnityEngine;
using PicoGames.QuickRopes;

public class NewCrane : MonoBehaviour {

	public GameObject Base;
	public GameObject Body;
	public GameObject Arm;
	public QuickRope Cable;

	public SpringJoint Joint;
	public LineRenderer Line;

	public float BodyRotateSpeed;
	public float ArmRotateSpeed;

	void HandleActivation() {
		Entity entity = GetComponent<Entity> ();
		if (entity != null) {
			// Removing before adding keeps one subscription even though Update calls this every
			// frame.
			entity.OnDeath -= OnDeath;
			entity.OnDeath += new Entity.OnDeathDelegate (OnDeath);
		}
	}

	void HandleInput() {
		float horizonal = Input.GetAxis("Horizontal");
		float v1 = -Input.GetAxis("Gamepad Zoom");
		float v2 = Input.GetAxis("Gamepad Zoom Out");
		float vertical = v1 + v2;
		if (!Engine.Instance.GamepadMode) {
			vertical = Input.GetAxis("Vertical");
		} else {
			// if gamepad
			vertical = Input.GetAxis("Vertical");
			horizonal = Input.GetAxis("Gamepad Zoom") - Input.GetAxis("Gamepad Zoom Out");
		}
		Rigidbody bodyRB = Body.GetComponent<Rigidbody> ();
		Rigidbody armRB = Arm.GetComponent<Rigidbody> ();
		Body.transform.Rotate(new Vector3(0.0f, 0.0f, Time.deltaTime * horizonal * BodyRotateSpeed));
		Arm.transform.Rotate(new Vector3(0.0f, Time.deltaTime * vertical * ArmRotateSpeed, 0.0f));
		float x = Arm.transform.localRotation.eulerAngles.x;
		// Euler x reads 0..360: values from 50 to 330 pin to 50, and 330 to 340 pin to 340, so 335
		// becomes 340.
		if (x < 330 && x > 50) {
			x = 50;
		} else if (x < 340 && x > 330) {
			x = 340;
		}
		// A yaw just below zero reads near 359 and clamps to 75.
		Arm.transform.localRotation = Quaternion.Euler(x, Mathf.Clamp(Arm.transform.localRotation.eulerAngles.y, 1, 75), Arm.transform.localRotation.eulerAngles.z);
	}

	void Update () {
		if (Joint != null) {
			Line.SetPosition(0, Joint.transform.TransformPoint(Joint.anchor));
			Line.SetPosition(1, Joint.connectedBody.transform.TransformPoint(Joint.connectedAnchor));
		}
		if (RtsCamera.Instance == null || RtsCamera.Instance._followTarget != transform)
			return;
		else
			HandleActivation ();
		HandleInput ();
	}

	void OnDeath() {
		Line.enabled = false;
		if (Joint != null) {
			// Zero break force makes the joint break, releasing what it holds.
			Joint.breakForce = 0;
		}
		if (Cable != null) {
			if (Cable.Links.Length >= 1)
				Cable.Links[0].Joint.breakForce = 0;
		}
	}
}
