using UnityEngine;

/// <summary>
/// Custom-city button data: the city size it hands to TestGenerationController.
/// </summary>
public class GenYrOwn_Size : MonoBehaviour
{
	public TestGenerationController.Size size;
}
