using UnityEngine;

/// <summary>
/// GameObject helpers.
/// </summary>
public static class GameObjectExtensions
{
	/// <summary>
	/// Destroys every child of the object (at the end of the frame, as Destroy does).
	/// </summary>
	public static void DeleteAllChildren(this GameObject parent)
	{
		foreach (Transform child in parent.transform)
		{
			Object.Destroy(child.gameObject);
		}
	}
}
