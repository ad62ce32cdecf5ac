/*
 * Player control: each frame it turns the movement axes by the camera's yaw, sets run speed and
 * forwards Jump. Boost plays an interruptible sound; OnDisable clears movement and jumping.
 */
using UnityEngine;

public class AnimalController: MonoBehaviour
{
	private Animal animal;

	public float speed = 2;
	public float directionChangeInterval = 1;

	void Start() {
		animal = GetComponent<Animal>();
	}

	void OnEnable() {
		animal = GetComponent<Animal>();

		animal.PlaySound(false);
	}

	void OnDisable() {
		animal.SetJumping(false);
		animal.SetMovement(Vector3.zero);
	}

	void Update()
	{
		//If Player
		animal.moveSpeed = animal.runSpeed;

		float horz = Input.GetAxis("Horizontal");
		float vert = Input.GetAxis("Vertical");

		animal.SetMovement(Quaternion.AngleAxis(RtsCamera.Instance.transform.rotation.eulerAngles.y, Vector3.up) * new Vector3(horz, 0, vert));
		animal.SetJumping(Input.GetButton("Jump"));

		if (Input.GetButton("Boost"))
			animal.PlaySound(true);
	}


}
