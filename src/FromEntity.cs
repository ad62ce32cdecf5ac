using UnityEngine;

/// <summary>
/// Put on a projectile (water cube, flame): the Entity that fired it, credited with the kills it
/// makes.
/// </summary>
public class FromEntity : MonoBehaviour
{
	public Entity Entity;
}
