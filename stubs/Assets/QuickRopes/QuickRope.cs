// Replacement for the PicoGames QuickRopes package (QuickRope): a small working stand-in written from the game's calls.
using UnityEngine;

namespace PicoGames.QuickRopes
{
	/// <summary>
	/// A rope from this object to EndPoint, made when it wakes: link bodies about LinkSpacing
	/// apart, each hinged at the centre of the one before it - the first at this object (to its
	/// Rigidbody when it has one) - and EndPoint's body hinged to the last one as the final link.
	/// The links swing but do not stretch; a joint breaks at its breakForce.
	/// </summary>
	public class QuickRope : MonoBehaviour
	{
		public class Link
		{
			public Joint Joint;
		}

		public Transform EndPoint;
		public float LinkSpacing = 0.5f;
		public float LinkMass = 1f;
		[System.NonSerialized] public Link[] Links = new Link[0];

		private void Awake()
		{
			Vector3 start = transform.position;
			int count = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(start, EndPoint.position) / LinkSpacing));
			Links = new Link[count];
			Rigidbody previous = GetComponent<Rigidbody>();
			Vector3 previousPosition = start;
			for (int i = 0; i < count; i++)
			{
				Rigidbody body = EndPoint.GetComponent<Rigidbody>();
				if (i < count - 1)
				{
					GameObject link = new GameObject(name + " Link " + i);
					link.transform.position = Vector3.Lerp(start, EndPoint.position, (i + 1f) / count);
					body = link.AddComponent<Rigidbody>();
					body.mass = LinkMass;
				}
				HingeJoint joint = body.gameObject.AddComponent<HingeJoint>();
				joint.connectedBody = previous;
				joint.anchor = body.transform.InverseTransformPoint(previousPosition);
				joint.autoConfigureConnectedAnchor = false;
				joint.connectedAnchor = previous != null ? previous.transform.InverseTransformPoint(previousPosition) : previousPosition;
				Links[i] = new Link { Joint = joint };
				previous = body;
				previousPosition = body.transform.position;
			}
		}
	}
}
