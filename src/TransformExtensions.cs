using UnityEngine;

/// <summary>
/// Shorthands for changing one coordinate of a Transform.
/// </summary>
public static class TransformExtensions
{
	public static void SetLocalPositionX(this Transform transform, float x)
	{
		Vector3 position = transform.localPosition;
		position.x = x;
		transform.localPosition = position;
	}
}
