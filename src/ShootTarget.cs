using UnityEngine;

/// <summary>
/// Marks the point of an entity that armed people aim at; without one they aim at its pivot.
/// </summary>
public class ShootTarget : MonoBehaviour
{
}
