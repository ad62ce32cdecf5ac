using UnityEngine;

/// <summary>
/// The first-person view an Entity switches to. It registers itself and starts inactive; the
/// Entity moves it to its FirstPersonCameraPosition and turns it on and off.
/// </summary>
public class FirstPersonCamera : MonoBehaviour
{
	public static FirstPersonCamera Instance;

	void Awake()
	{
		Instance = this;
		gameObject.SetActive(false);
	}
}
