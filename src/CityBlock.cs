using UnityEngine;

/// <summary>
/// Serializable so each type-and-limit pair can be edited as an entry in the inspector.
/// </summary>
[System.Serializable]
public class BlockTypeLimit {
    public LimitedBlockType LimitedType;
    public int Limit;
    internal int Amount;
}

/// <summary>
/// Marks a city block with a limit category and a size class, and in the editor draws a wire box
/// whose size comes from RandomBlock.GetBlockSize.
/// </summary>
public class CityBlock : MonoBehaviour
{
    public bool SkipInVR;
    public LimitedBlockType LimitedBlockType; 
    public BlockSizeType BlockSize;
    internal Vector3 Size;

    void Start()
    {

    }

    void Update()
    {

    }

    void OnDrawGizmos()
    {
        // The gizmo is drawn only in edit mode and is skipped while playing.
        if (Application.isPlaying)
            return;

        Size = RandomBlock.GetBlockSize(BlockSize);
        // Raising the box by half its height makes it sit on the pivot instead of being centred on
        // it.
        Gizmos.DrawWireCube(transform.position + new Vector3(0, Size.y/2, 0), Size);
    }
}
