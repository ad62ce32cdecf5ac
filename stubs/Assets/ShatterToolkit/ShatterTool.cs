// Replacement for the ShatterToolkit asset package (ShatterTool): a small working stand-in written from the game's calls.
using UnityEngine;

namespace ShatterToolkit
{
	/// <summary>
	/// On the "Shatter" message with a world point, replaces the object by two copies of itself,
	/// each a loose Rigidbody body, cut across its longest side through that point. Pieces count
	/// one generation more than the object; at generationLimit it no longer shatters.
	/// </summary>
	public class ShatterTool : MonoBehaviour
	{
		public int generation = 1;
		public int generationLimit = 3;

		public void Shatter(Vector3 point)
		{
			if (generation >= generationLimit)
				return;
			MeshFilter filter = GetComponent<MeshFilter>();
			Bounds local = filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
			Vector3 size = Vector3.Scale(local.size, transform.lossyScale);
			int axis = size.x >= size.y && size.x >= size.z ? 0 : (size.y >= size.z ? 1 : 2);
			float min = local.min[axis], max = local.max[axis];
			// Keep both pieces at least a tenth of the object.
			float cut = Mathf.Clamp(transform.InverseTransformPoint(point)[axis], Mathf.Lerp(min, max, 0.1f), Mathf.Lerp(min, max, 0.9f));
			MakePiece(axis, min, max, min, cut);
			MakePiece(axis, min, max, cut, max);
			Destroy(gameObject);
		}

		/// <summary>A copy squeezed along axis so that its whole extent covers [from, to] of this one.</summary>
		void MakePiece(int axis, float min, float max, float from, float to)
		{
			float share = (to - from) / (max - min);
			Vector3 offset = Vector3.zero;
			offset[axis] = from - min * share;
			GameObject piece = Instantiate(gameObject, transform.TransformPoint(offset), transform.rotation);
			Vector3 scale = transform.lossyScale;
			scale[axis] *= share;
			piece.transform.localScale = scale;
			piece.GetComponent<ShatterTool>().generation = generation + 1;

			Rigidbody body = piece.GetComponent<Rigidbody>();
			if (body == null)
				body = piece.AddComponent<Rigidbody>();
			body.isKinematic = false;
			Rigidbody original = GetComponent<Rigidbody>();
			if (original != null)
			{
				body.mass = original.mass * share;
				body.velocity = original.velocity;
				body.angularVelocity = original.angularVelocity;
			}
		}
	}
}
