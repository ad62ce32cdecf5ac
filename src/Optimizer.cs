using System;
using System.Collections.Generic;
using UnityEngine;


using DestroyIt;

/// <summary>
/// Keeps objects that start outside the visible range switched off until the camera target comes
/// close enough, then restores them and stops tracking them.
/// </summary>
public class Optimizer : MonoBehaviour
{
	public static Optimizer ins;

	public enum CullState
	{
		On,
		Neutral,
		Off
	}
	public enum CullTypes
	{
		Destructible,
		Entity,
		Entity_LongDistanceCull,
		RemoveOnCull,
		FreeOnCull,
		PauseOnCull
	}
	private Vector2 cullPos;

	[Header("Settings")]
	public bool viewportCulling = true;
	[Range(0, 1)]
	public float viewportXLeniance = 0.3f;
	[Range(0, 1)]
	public float viewportYLeniance = 0.3f;
	[Range(0, 20)]
	public float neutralZoneDistance = 0.5f;

	private List<GameObject> removeOnCull = new List<GameObject>(); // Goodbye forever
	private List<GameObject> destructibles = new List<GameObject>();
	private List<GameObject> entitys = new List<GameObject>();
	private List<GameObject> longDistanceEntitys = new List<GameObject>();

	//To put the objects back in their original condition when they are activated again
	public struct CullBaggage
	{
		public Rigidbody rbody;
		private bool originalKinematic;
		private bool originalSleep;
		public MinimapIconUp[] icons;
		public Transform[] originalIconParents;

		public CullBaggage(GameObject obj, Rigidbody rbody)
		{
			if (rbody != null)
			{
				this.rbody = rbody;
				this.originalKinematic = rbody.isKinematic;
				this.originalSleep = rbody.IsSleeping();
			}
			else
			{
				this.rbody = null;
				this.originalKinematic = false;
				this.originalSleep = false;
			}

			icons = obj.GetComponentsInChildren<MinimapIconUp>();
			originalIconParents = new Transform[icons.Length];
			for (int i = 0; i < icons.Length; i++)
			{
				originalIconParents[i] = icons[i].transform.parent;
				// Uses the static instance, so Awake must have run before any object is
				// registered.
				icons[i].transform.SetParent(ins.transform, true);
				icons[i].enabled = false;
			}
		}

		public void ResetRbody()
		{
			if (rbody != null)
			{
				if (rbody.isKinematic != this.originalKinematic)
				{
					rbody.isKinematic = originalKinematic;
				}
				if (this.originalSleep)
				{
					rbody.Sleep();
				}
			}
		}

		public void ResetIcon()
		{
			for (int i = 0; i < icons.Length; i++)
			{
				icons[i].transform.SetParent(originalIconParents[i], true);
				icons[i].enabled = true;
			}
		}
	}
	//Dictionary of gameobjects that are currently inactive and the baggage that goes with them
	private Dictionary<GameObject, CullBaggage> cullBaggage = new Dictionary<GameObject, CullBaggage>();

	void Awake()
	{
		ins = this;
	}

	/// <summary>
	/// The camera target's ground position (x, z) is the centre for every distance test this frame.
	/// </summary>
	void LateUpdate()
	{
		var camTarget = RtsCamera.Instance.CameraTarget.position;
		cullPos = new Vector2(camTarget.x, camTarget.z);
		ProcessCullingOf(CullTypes.RemoveOnCull, removeOnCull);
		ProcessCullingOf(CullTypes.Destructible, destructibles);
		ProcessCullingOf(CullTypes.Entity, entitys);
		ProcessCullingOf(CullTypes.Entity_LongDistanceCull, longDistanceEntitys);
	}

	private void ProcessCullingOf(CullTypes cullType, List<GameObject> gobjectsList)
	{
		for (var i = 0; i < gobjectsList.Count; i++)
		{
			//If the object no longer exists
			if (gobjectsList[i] == null)
			{
				// Its icons wait under the optimizer for an object that is gone.
				if (cullBaggage.ContainsKey(gobjectsList[i]))
				{
					foreach (MinimapIconUp icon in cullBaggage[gobjectsList[i]].icons)
						Destroy(icon.gameObject);
					cullBaggage.Remove(gobjectsList[i]);
				}
				// Stepping the index back keeps the next element from being skipped after a
				// removal.
				gobjectsList.RemoveAt(i);
				i--;
				continue;
			}

			//And we check its cull state and do what needs doing
			switch (Cull(cullType, gobjectsList[i].transform.position))
			{
				case CullState.On:
					{
						if (!gobjectsList[i].activeSelf)
						{
							EnableObject(gobjectsList[i]);
						}
						if (cullBaggage.ContainsKey(gobjectsList[i]))
						{
							cullBaggage[gobjectsList[i]].ResetRbody();
							cullBaggage[gobjectsList[i]].ResetIcon();
							cullBaggage.Remove(gobjectsList[i]);
						}
						// Once back in range the object leaves the list for good and is no longer
						// culled.
						gobjectsList.RemoveAt(i);
						i--;
						continue;
					}
				case CullState.Off:
					{
						// RemoveOnCull objects are destroyed rather than hidden the first time
						// they fall out of range.
						if (cullType == CullTypes.RemoveOnCull)
						{
							// Its icons go back under it, to be destroyed with it.
							if (cullBaggage.ContainsKey(gobjectsList[i]))
							{
								cullBaggage[gobjectsList[i]].ResetIcon();
								cullBaggage.Remove(gobjectsList[i]);
							}
							Destroy(gobjectsList[i]);
							gobjectsList.RemoveAt(i);
							i--;
							continue;
						}

						if (gobjectsList[i].activeSelf)
						{
							gobjectsList[i].SetActive(false);
						}
						// Neutral leaves the object as it is, which gives a hysteresis band
						// between switching on and off.
						continue;
					}
			}
		}
	}

	/// <summary>
	/// Only objects that start Neutral or Off are tracked. Objects already in range are ignored,
	/// and an object already tracked is never added twice.
	/// </summary>
	public void AddToOptimizersDomain(CullTypes cullType, GameObject obj)
	{
		CullState cullState = ins.Cull(cullType, obj.transform.position);
		if (cullState == CullState.Neutral || cullState == CullState.Off)
		{
			if (cullBaggage.ContainsKey(obj))
			{
				return;
			}
			List<GameObject> currentList = GetGobjectsList(cullType);
			if (!currentList.Contains(obj))
			{
				currentList.Add(obj);
				cullBaggage.Add(obj, new CullBaggage(obj, obj.GetComponentInParent<Rigidbody>()));
			}
		}
	}

	public void EnableObject(GameObject obj)
	{
		obj.SetActive(true);
	}

	/// <summary>
	/// The threshold is larger when the object is near the view. Example: an Entity with the
	/// default zone of 0.5 turns On below 74.75 and Off above 75.25.
	/// </summary>
	public CullState Cull(CullTypes cullType, Vector3 pos)
	{
		float distance = (new Vector2(pos.x, pos.z) - cullPos).magnitude;
		float cullDistance = 0; //0 argument variable = you done goofed
		float halfNeutralZone = neutralZoneDistance / 2;

		Vector3 viewportPos = Camera.main.WorldToViewportPoint(pos);
		// A leniance margin extends the viewport on each side, so objects just off screen still
		// count as visible.
		if (viewportCulling
			&& (viewportPos.z > -viewportXLeniance && viewportPos.x > -viewportXLeniance && viewportPos.x < 1 + viewportXLeniance && viewportPos.y > -viewportYLeniance && viewportPos.y < 1 + viewportYLeniance)
		)
		{
			if (cullType == CullTypes.Destructible || cullType == CullTypes.Entity_LongDistanceCull)
			{
				cullDistance = 1000;
			}
			else if (cullType == CullTypes.Entity || cullType == CullTypes.FreeOnCull || cullType == CullTypes.PauseOnCull)
			{
				//This was a radius of forty in the original code, but that number needprobably be smaller now that the maps are smaller.
				//Distance 75 allows you to see the sun on the Snow level, giving the best of both worlds!
				cullDistance = 75;
			}
			else if (cullType == CullTypes.RemoveOnCull)
			{
				cullDistance = 75;
			}
		}
		else
		{
			if (cullType == CullTypes.Destructible)
			{
				cullDistance = 30;
			}
			else if (cullType == CullTypes.Entity || cullType == CullTypes.Entity_LongDistanceCull || cullType == CullTypes.FreeOnCull || cullType == CullTypes.PauseOnCull)
			{
				cullDistance = 30;
			}
			else if (cullType == CullTypes.RemoveOnCull)
			{
				cullDistance = 30;
			}
		}

		//Turn on / off validation
		if (distance < cullDistance - halfNeutralZone)
		{
			return CullState.On;
		}
		else if (distance > cullDistance + halfNeutralZone)
		{
			return CullState.Off;
		}

		return CullState.Neutral;
	}

	private List<GameObject> GetGobjectsList(CullTypes cullType)
	{
		// Every entity kind but the long-distance one shares one list, culled at the Entity range.
		switch (cullType)
		{
			case CullTypes.RemoveOnCull:
				return removeOnCull;
			case CullTypes.Destructible:
				return destructibles;
			case CullTypes.Entity_LongDistanceCull:
				return longDistanceEntitys;
			case CullTypes.Entity:
			case CullTypes.FreeOnCull:
			case CullTypes.PauseOnCull:
				return entitys;
		}
		return null;
	}

	//Stop Optimizing !!!!
	public void Destroy()
	{
		for (int i = 0; i < destructibles.Count; i++)
		{
			EnableObject(destructibles[i]);
		}
		// Everything still culled is put back as ProcessCullingOf does when it comes in range.
		foreach (var culled in cullBaggage)
		{
			if (culled.Key != null)
			{
				EnableObject(culled.Key);
				culled.Value.ResetRbody();
				culled.Value.ResetIcon();
			}
		}
		Destroy(this);
	}
}
