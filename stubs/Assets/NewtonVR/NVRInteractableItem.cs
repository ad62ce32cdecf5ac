// Replacement for the NewtonVR package (NVRInteractableItem): a small working stand-in written from the game's calls.
using UnityEngine;

namespace NewtonVR
{
	/// <summary>
	/// A loose body that, while held, follows the hand with the pose it had relative to the hand
	/// when picked up; on release it keeps its last velocity (it can be thrown).
	/// </summary>
	public class NVRInteractableItem : NVRInteractable
	{
		private Vector3 m_HeldPosition;
		private Quaternion m_HeldRotation;

		public override void BeginInteraction(NVRHand hand)
		{
			base.BeginInteraction(hand);
			m_HeldPosition = hand.transform.InverseTransformPoint(transform.position);
			m_HeldRotation = Quaternion.Inverse(hand.transform.rotation) * transform.rotation;
		}

		protected virtual void FixedUpdate()
		{
			if (AttachedHand == null || Rigidbody == null)
			{
				return;
			}
			Vector3 target = AttachedHand.transform.TransformPoint(m_HeldPosition);
			Rigidbody.velocity = (target - transform.position) / Time.fixedDeltaTime;
			Rigidbody.angularVelocity = Vector3.zero;
			Rigidbody.MoveRotation(AttachedHand.transform.rotation * m_HeldRotation);
		}
	}
}
