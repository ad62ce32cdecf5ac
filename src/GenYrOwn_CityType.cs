using UnityEngine;

/// <summary>
/// Custom-city button data: the city type it hands to TestGenerationController.
/// </summary>
public class GenYrOwn_CityType : MonoBehaviour
{
	public TestGenerationController.Type type;
}
