using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An empty city lot of one BlockSize. Engine.GenerateLevel fills it once with a CityBlock prefab:
/// a required one, or a random one of the prefabs under Resources "Blocks" of the same size that
/// is within Engine.BlockTypeLimits (and not SkipInVR in VR).
/// </summary>
public class RandomBlock : MonoBehaviour
{
	public BlockSizeType BlockSize;
	internal bool Generated;

	/// <summary>
	/// Footprint (x, z) and height (y) of a block size in world units, on the 12-unit grid of
	/// CityPart.
	/// </summary>
	public static Vector3 GetBlockSize(BlockSizeType size)
	{
		switch (size)
		{
			case BlockSizeType.Large: return new Vector3(4, 6, 4) * 12;
			case BlockSizeType.Park: return new Vector3(4, 1, 4) * 12;
			case BlockSizeType.LongBlock: return new Vector3(4, 4, 2) * 12;
			case BlockSizeType.SmallLong: return new Vector3(2, 2, 1) * 12;
			default: return new Vector3(2, 4, 2) * 12;
		}
	}

	/// <summary>
	/// Places the given CityBlock prefab on this lot, or with null a random fitting one; a lot is
	/// only filled once.
	/// </summary>
	public void Generate(GameObject block)
	{
		if (Generated)
			return;
		Generated = true;
		if (block == null)
			block = PickBlock();
		if (block == null)
			return;
		BlockTypeLimit limit = GetLimit(block.GetComponent<CityBlock>().LimitedBlockType);
		if (limit != null)
			limit.Amount++;
		GameObject placed = Instantiate(block, transform.position, transform.rotation);
		placed.transform.parent = transform;
	}

	GameObject PickBlock()
	{
		List<GameObject> fitting = new List<GameObject>();
		foreach (GameObject prefab in Resources.LoadAll<GameObject>("Blocks"))
		{
			CityBlock cityBlock = prefab.GetComponent<CityBlock>();
			if (cityBlock == null || cityBlock.BlockSize != BlockSize)
				continue;
			if (cityBlock.SkipInVR && Engine.Instance.GameType == GameType.VR)
				continue;
			BlockTypeLimit limit = GetLimit(cityBlock.LimitedBlockType);
			if (limit == null || limit.Amount < limit.Limit)
				fitting.Add(prefab);
		}
		return fitting.Count > 0 ? fitting[Random.Range(0, fitting.Count)] : null;
	}

	static BlockTypeLimit GetLimit(LimitedBlockType type)
	{
		return Engine.Instance.BlockTypeLimits.Find(l => l.LimitedType == type);
	}
}
