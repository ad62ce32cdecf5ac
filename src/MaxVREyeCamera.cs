using UnityEngine;

/// <summary>
/// The VR player's eye camera, reachable through Instance.
/// </summary>
public class MaxVREyeCamera : MonoBehaviour
{
	public static MaxVREyeCamera Instance;

	void Awake()
	{
		Instance = this;
	}
}
