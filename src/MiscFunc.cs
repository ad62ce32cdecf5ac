/*
 * Static helpers with no shared state. They cover recursive layer assignment and name search over
 * transform hierarchies, in-place list shuffling and null pruning, one-shot positional sounds,
 * mesh volume from summed signed tetrahedra, and tutorial notices gated by an engine setting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MiscFunc {

	public MiscFunc ()
	{

	}

	/// <summary>
	/// Sets the root's layer unconditionally, then each descendant's except those on Minimap. With
	/// NoWalker, recursion stops below a child whose layer, read after that reassignment, is
	/// WalkerControlled.
	/// </summary>
	public static void SetLayer (int newLayer, Transform trans, bool NoWalker = false)
	{
		trans.gameObject.layer = newLayer;
		foreach (Transform child in trans) {
			if (child.gameObject.layer != LayerMask.NameToLayer ("Minimap")) {
				child.gameObject.layer = newLayer;
			}
			if (NoWalker && child.gameObject.layer == LayerMask.NameToLayer ("WalkerControlled")) {
				// Don't touch children under the object
			} else {
				if (child.childCount > 0) {
					SetLayer (newLayer, child.transform, NoWalker);
				}
			}
		}
	}

	/// <summary>
	/// Fisher–Yates in place: the integer Range excludes its upper bound, so k falls in 0..n; with
	/// three items, index 2 swaps with 0..2, then index 1 with 0..1.
	/// </summary>
	public static void Shuffle<T>(IList<T> list) {
		UnityEngine.Random rng = new UnityEngine.Random();
		int n = list.Count;
		while (n > 1) {
			n--;
			int k = UnityEngine.Random.Range(0, n + 1);
			T value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
	}

	public static void RemoveNullFromList<T>(IList<T> List) {
		// Walks backwards so RemoveAt only shifts items already checked.
		for (int index = List.Count - 1; index > -1; index--) {
			if (List[index] == null) {
				List.RemoveAt(index);
			}
		}
	}

	/// <summary>
	/// Depth-first search that tests each child's name before descending, returning the first match
	/// or null; the root's own name is never compared.
	/// </summary>
	public static GameObject GetChildGameObject(GameObject fromGameObject, string withName) {
		int childCount = fromGameObject.transform.GetChildCount ();
		List<Transform> children = new List<Transform> ();
		for (int i = 0; i < childCount; i++) {
			children.Add(fromGameObject.transform.GetChild(i));
		}
		foreach (Transform child in children) {
			if (child.gameObject.name == withName) {
				return child.gameObject;
			}
			GameObject foundGameObject = GetChildGameObject(child.gameObject, withName);
			if (foundGameObject != null) {
				return foundGameObject;
			}
		}
		return null;
	}

	public static void PlaySound(MonoBehaviour Com, AudioClip Clip, bool BypassEffects = true) {
		if (Clip != null) {
			// A throwaway object at the caller's position carries the source and is destroyed when
			// the clip ends.
			GameObject sound = new GameObject("Sound");
			sound.transform.position = Com.transform.position;
			AudioSource _as = sound.AddComponent<AudioSource>();
			_as.clip = Clip;
			_as.rolloffMode = AudioRolloffMode.Logarithmic;
			_as.minDistance = 5;
			_as.maxDistance = 500;
			_as.bypassEffects = BypassEffects;
			if (!BypassEffects)
				_as.spatialBlend = 1;
			_as.Play();
			UnityEngine.Object.Destroy(sound, Clip.length);
		}
	}

	/// <summary>
	/// Signed volume of the tetrahedron from the origin to the triangle; its sign follows winding
	/// order.
	/// </summary>
	public static float SignedVolumeOfTriangle(Vector3 p1, Vector3 p2, Vector3 p3) {
		float v321 = p3.x * p2.y * p1.z;
		float v231 = p2.x * p3.y * p1.z;
		float v312 = p3.x * p1.y * p2.z;
		float v132 = p1.x * p3.y * p2.z;
		float v213 = p2.x * p1.y * p3.z;
		float v123 = p1.x * p2.y * p3.z;
		return (1.0f / 6.0f) * (-v321 + v231 + v312 - v132 - v213 + v123);
	}

	public static float VolumeOfMesh(Mesh mesh, MeshFilter meshFilter) {
		float volume = 0;
		Vector3[] vertices = mesh.vertices;
		int[] triangles = mesh.triangles;
		for (int i = 0; i < mesh.triangles.Length; i += 3) {
			Vector3 p1 = vertices[triangles[i + 0]];
			Vector3 p2 = vertices[triangles[i + 1]];
			Vector3 p3 = vertices[triangles[i + 2]];
			volume += SignedVolumeOfTriangle(p1, p2, p3);
		}
		// Over a closed mesh the outside parts cancel; local scale then multiplies, so a unit cube
		// scaled (2,1,1) gives 2.
		volume *= meshFilter.gameObject.transform.localScale.x * meshFilter.gameObject.transform.localScale.y * meshFilter.gameObject.transform.localScale.z;
		return Mathf.Abs(volume);
	}

	public static void MakeTutorialMessage(string Text, double FadeTime = 0.0f, string Title = "Tutorial") {
		// Shown only when tutorials are on and a notifier manager exists, for a fixed 5.
		if (Engine.Instance.ShowTutorial) {
			Notifier notifier = new Notifier(Title, Text, null, NotifierType.Drawer);
			notifier.m_Place = PlaceScreen.MiddleRight;
			notifier.m_Time = 5;

			if (bl_NotifierManager.Instance != null)
				bl_NotifierManager.Instance.NewNotifier(notifier);
		}
	}

}
