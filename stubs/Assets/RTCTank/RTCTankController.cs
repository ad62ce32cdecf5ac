// Replacement for the Realistic Tank Controller package (RTCTankController): a plain stand-in for its type, written from the game's calls.
using UnityEngine;

/// <summary>
/// Marks a tank driven by the tank controller; the game only looks it up to spare tanks from
/// explosions.
/// </summary>
public class RTCTankController : MonoBehaviour
{
}
