// Replacement for the DestroyIt asset package (ObjectPool): a small working stand-in written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

namespace DestroyIt
{
	/// <summary>
	/// Reuses copies of prefabs: PoolObject deactivates a copy and keeps it, Spawn activates a kept
	/// copy of that prefab (so its OnEnable runs again) or makes a new one.
	/// </summary>
	public class ObjectPool : MonoBehaviour
	{
		static ObjectPool instance;

		readonly Dictionary<GameObject, Stack<GameObject>> pooled = new Dictionary<GameObject, Stack<GameObject>>();
		readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

		public static ObjectPool Instance
		{
			get
			{
				if (instance == null)
					instance = new GameObject("ObjectPool").AddComponent<ObjectPool>();
				return instance;
			}
		}

		void Awake()
		{
			instance = this;
		}

		/// <summary>A copy of prefab at the given place, or null when there is no prefab.</summary>
		public GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, float autoPoolSeconds = 0)
		{
			if (prefab == null)
				return null;
			GameObject obj = null;
			Stack<GameObject> kept;
			if (pooled.TryGetValue(prefab, out kept))
			{
				while (obj == null && kept.Count > 0)
					obj = kept.Pop();
			}
			if (obj == null)
			{
				obj = Instantiate(prefab, position, rotation);
				prefabOf[obj] = prefab;
			}
			else
			{
				obj.transform.position = position;
				obj.transform.rotation = rotation;
				obj.SetActive(true);
			}
			return obj;
		}

		/// <summary>Deactivates a copy and keeps it for reuse; objects the pool did not make are destroyed.</summary>
		public void PoolObject(GameObject obj)
		{
			GameObject prefab;
			if (!prefabOf.TryGetValue(obj, out prefab))
			{
				Destroy(obj);
				return;
			}
			obj.SetActive(false);
			if (!pooled.ContainsKey(prefab))
				pooled[prefab] = new Stack<GameObject>();
			pooled[prefab].Push(obj);
		}
	}
}
