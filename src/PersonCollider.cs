using UnityEngine;

public class PersonCollider : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
	}

	/// <summary>
	/// Forwards child trigger hits to the root Person.
	/// </summary>
	public void OnTriggerEnter(Collider other)
	{
		if (transform.root.GetComponent<Person>() != null)
			transform.root.GetComponent<Person>().OnTriggerEnter(other);
	}

	// Update is called once per frame
	void Update()
	{
	}
}
