// Replacement for the NewtonVR package (NVRLetterSpinner): a small working stand-in written from the game's calls.
using UnityEngine;

namespace NewtonVR
{
	/// <summary>
	/// A wheel with the 26 letters around it, turning about its local x axis; A faces up at rest.
	/// </summary>
	public class NVRLetterSpinner : MonoBehaviour
	{
		private const string Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

		/// <summary>
		/// The letter nearest the top at the wheel's current turn.
		/// </summary>
		public string GetLetter()
		{
			Vector3 up = transform.localRotation * Vector3.up;
			float angle = Mathf.Repeat(Mathf.Atan2(up.z, up.y) * Mathf.Rad2Deg, 360f);
			return Letters[Mathf.RoundToInt(angle / (360f / Letters.Length)) % Letters.Length].ToString();
		}
	}
}
