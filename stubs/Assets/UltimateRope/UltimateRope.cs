// Replacement for the Ultimate Rope Editor package (UltimateRope): a small working stand-in written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A taut rope hanging from RopeStart through its nodes in order: when it wakes, each node's
/// object is hinged its segment length (fLength) from the point before it (RopeStart, to its
/// Rigidbody when it has one, then the node before). Extending the rope pays out more rope at
/// the start: m_fCurrentExtension adds to the first segment.
/// </summary>
public class UltimateRope : MonoBehaviour
{
	public enum ERopeExtensionMode
	{
		LinearExtensionIncrement
	}

	[System.Serializable]
	public class RopeNode
	{
		public GameObject goNode;
		public float fLength = 5f;
	}

	public GameObject RopeStart;
	public List<RopeNode> RopeNodes = new List<RopeNode>();
	public float m_fCurrentExtension;

	private void Awake()
	{
		GameObject previous = RopeStart;
		foreach (RopeNode node in RopeNodes)
		{
			HingeJoint joint = node.goNode.AddComponent<HingeJoint>();
			joint.connectedBody = previous.GetComponent<Rigidbody>();
			joint.autoConfigureConnectedAnchor = false;
			joint.connectedAnchor = joint.connectedBody != null ? Vector3.zero : previous.transform.position;
			SetLength(node, node.fLength);
			previous = node.goNode;
		}
		ExtendRope(ERopeExtensionMode.LinearExtensionIncrement, 0f);
	}

	/// <summary>
	/// Pays out (positive) or winds in (negative) that much rope at the start.
	/// </summary>
	public void ExtendRope(ERopeExtensionMode mode, float increment)
	{
		m_fCurrentExtension += increment;
		SetLength(RopeNodes[0], RopeNodes[0].fLength + m_fCurrentExtension);
	}

	/// <summary>
	/// Puts the node's hinge that far from it, toward the point it hangs from.
	/// </summary>
	private void SetLength(RopeNode node, float length)
	{
		HingeJoint joint = node.goNode.GetComponent<HingeJoint>();
		Transform t = node.goNode.transform;
		Vector3 pivot = joint.connectedBody != null ? joint.connectedBody.transform.TransformPoint(joint.connectedAnchor) : joint.connectedAnchor;
		joint.anchor = t.InverseTransformVector((pivot - t.position).normalized * length);
	}
}
