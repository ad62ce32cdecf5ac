// Replacement for the NewtonVR package (NVRInteractable): a small working stand-in written from the game's calls.
using UnityEngine;

namespace NewtonVR
{
	/// <summary>
	/// Something a hand can hold (when CanAttach) and use while holding it.
	/// </summary>
	public class NVRInteractable : MonoBehaviour
	{
		public bool CanAttach = true;
		public Rigidbody Rigidbody;

		public NVRHand AttachedHand { get; private set; }

		/// <summary>
		/// Public so a component added at run time can be made ready before its first frame.
		/// </summary>
		public virtual void Start()
		{
			if (Rigidbody == null)
			{
				Rigidbody = GetComponent<Rigidbody>();
			}
		}

		public virtual void BeginInteraction(NVRHand hand)
		{
			AttachedHand = hand;
		}

		public virtual void EndInteraction()
		{
			AttachedHand = null;
		}

		public virtual void UseButtonUp()
		{
		}
	}
}
