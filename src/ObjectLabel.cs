using UnityEngine;

/// <summary>
/// A floating GUIText (score tag) shown over Target on screen: it rises and fades out over
/// Lifetime seconds, then removes itself. It stays where Target was if Target goes away.
/// </summary>
public class ObjectLabel : MonoBehaviour
{
	public Transform Target;
	public Vector3 Offset = new Vector3(0, 2, 0);	//above the target, in world units
	public float RiseSpeed = 0.05f;					//screen heights per second
	public float Lifetime = 1.5f;

	GUIText label;
	float startTime;
	Vector3 worldPosition;

	public void Start()
	{
		label = GetComponent<GUIText>();
		startTime = Time.time;
	}

	public void Update()
	{
		float age = Time.time - startTime;
		if (age > Lifetime)
		{
			Destroy(gameObject);
			return;
		}
		if (Target != null)
			worldPosition = Target.position + Offset;
		if (Camera.main == null)
			return;
		Vector3 onScreen = Camera.main.WorldToViewportPoint(worldPosition);
		transform.position = new Vector3(onScreen.x, onScreen.y + age * RiseSpeed, 0);
		Color colour = label.color;
		colour.a = 1 - age / Lifetime;
		label.color = colour;
	}
}
