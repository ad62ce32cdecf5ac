// Replacement for the NewtonVR package (NVRHand; the controller is a device, read here as Input buttons): a small working stand-in written from the game's calls.
using UnityEngine;

namespace NewtonVR
{
	/// <summary>
	/// A VR hand. Its controller's hold and use buttons are read as the Input buttons named by
	/// HoldButtonName and UseButtonName. Pressing hold while touching an item (a trigger collider
	/// under the hand meets it) picks it up; releasing hold lets go; the use button's release is
	/// passed to the held item.
	/// </summary>
	public class NVRHand : MonoBehaviour
	{
		public string HoldButtonName = "Grip";
		public string UseButtonName = "Trigger";
		public NVRInteractable CurrentlyInteracting;

		private NVRInteractable m_Hovering;

		public bool HoldButtonDown
		{
			get { return Input.GetButton(HoldButtonName); }
		}

		public bool IsInteracting
		{
			get { return CurrentlyInteracting != null; }
		}

		private void Update()
		{
			if (CurrentlyInteracting == null && Input.GetButtonDown(HoldButtonName) && m_Hovering != null && m_Hovering.CanAttach)
			{
				BeginInteraction(m_Hovering);
			}
			else if (CurrentlyInteracting != null && !HoldButtonDown)
			{
				EndInteraction();
			}
			if (CurrentlyInteracting != null && Input.GetButtonUp(UseButtonName))
			{
				CurrentlyInteracting.UseButtonUp();
			}
		}

		/// <summary>
		/// Takes the item into this hand, out of any other hand holding it.
		/// </summary>
		public void BeginInteraction(NVRInteractable item)
		{
			if (item.AttachedHand != null)
			{
				item.AttachedHand.EndInteraction();
			}
			CurrentlyInteracting = item;
			item.BeginInteraction(this);
		}

		public void EndInteraction()
		{
			CurrentlyInteracting.EndInteraction();
			CurrentlyInteracting = null;
		}

		private void OnTriggerStay(Collider other)
		{
			NVRInteractable item = other.GetComponentInParent<NVRInteractable>();
			if (item != null)
			{
				m_Hovering = item;
			}
		}

		private void OnTriggerExit(Collider other)
		{
			if (m_Hovering != null && other.GetComponentInParent<NVRInteractable>() == m_Hovering)
			{
				m_Hovering = null;
			}
		}
	}
}
