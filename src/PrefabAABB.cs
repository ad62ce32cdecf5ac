using UnityEngine;

/// <summary>
/// Bounding boxes of whole objects.
/// </summary>
public static class PrefabAABB
{
	/// <summary>World bounds around every renderer of the object and its children (empty at its position when it has none).</summary>
	public static Bounds GetChildRendererBounds(GameObject go)
	{
		Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
		if (renderers.Length == 0)
			return new Bounds(go.transform.position, Vector3.zero);
		Bounds bounds = renderers[0].bounds;
		foreach (Renderer renderer in renderers)
			bounds.Encapsulate(renderer.bounds);
		return bounds;
	}
}
