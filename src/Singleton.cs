using UnityEngine;

/// <summary>
/// Base of the game's single-instance components. Each subclass keeps its own Instance, so this
/// base holds nothing that could hide or fight it.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
}
