using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a tower in Awake by stacking random floor prefabs, then a roof. It then turns the object
/// into one heavy destruction group.
/// </summary>
public class GeneratedTwoer : MonoBehaviour
{
    public List<GameObject> Roofs;
    public List<GameObject> Floors;
    public List<GameObject> BottomFloors;
    public GameObject TopFloor;
    public int FloorNumberMin;
    public int FloorNumberMax;
    public int FloorNumber;
    public bool RecalculateBounds;
    internal Bounds FloorBounds;

    public bool randomRotation;

    // Use this for initialization
    void Awake()
    {
        float[] rotations = new float[] { 0, 90, 180, 270 };
        // 0 means pick at random. The integer Random.Range excludes the maximum, so Min 3 and Max
        // 6 yield 3 to 5 floors.
        if(FloorNumber == 0)
        {
            FloorNumber = Random.Range(FloorNumberMin, FloorNumberMax);
        }
        // Only care about the Y part for the adding of the floors
        float currentFloorY = 0;
        GameObject piece = null;
        // Add the floors
        for (int i = 0; i < FloorNumber; i++)
        {
            GameObject randomPrefab;
            // If we're at the first or last floor and we have these prefabs, use them
            if(i == 0 && BottomFloors != null && BottomFloors.Count > 0)
            {
                randomPrefab = BottomFloors[Random.Range(0, BottomFloors.Count)];
            }
            else if(i == FloorNumber - 1 && TopFloor != null)
            {
                randomPrefab = TopFloor;
            }
            else
            {
                randomPrefab = Floors[Random.Range(0, Floors.Count)];
            }

            // Get the floor
            piece = Instantiate(randomPrefab, transform.position + new Vector3(0, currentFloorY, 0), transform.rotation);
            // Use the parents scale
            piece.transform.localScale = transform.localScale;
            // Get the bounds
            currentFloorY += PrefabAABB.GetChildRendererBounds(piece).size.y;
            // Parent it
            piece.transform.parent = transform;
            // Should we rotate at random?
            if (randomRotation)
            {
                // Height is measured before this rotation. Setting world eulerAngles drops any X
                // or Z tilt of the parent.
                piece.transform.eulerAngles = new Vector3(0, rotations[Random.Range(0, 4)], 0);
            }
            NewFloor newFloor = piece.AddComponent<NewFloor>();
            // If this is the first floor, set the first floor flag
            if (i == 0)
            {
                newFloor.FirstFloor = true;
            }
        }
        // Now we have a single building, add a rigidbody with high mass
        Rigidbody buildingBody = gameObject.AddComponent<Rigidbody>();
        buildingBody.mass = 10000000f;
        // Now add the roof
        GameObject randomRoof = Roofs[Random.Range(0, Roofs.Count)];
        // The roof sits at the summed floor height. With zero floors it sits at the base.
        piece = Instantiate(randomRoof, transform.position + new Vector3(0, currentFloorY, 0), transform.rotation);
        // Use the parents scale
        piece.transform.localScale = transform.localScale;
        piece.transform.parent = transform;
        if (randomRotation)
        {
            piece.transform.eulerAngles = new Vector3(0, rotations[Random.Range(0, 4)], 0);
        }
        // This is the whole thing now, a destruction group
        DestructionGroup destructionGroup = gameObject.AddComponent<DestructionGroup>();
        // Stays kinematic until broken.
        destructionGroup.Kinematic = true;
        destructionGroup.DisableKinematicOnBreak = true;
        // Get it out of the parent for when the app begins
        gameObject.transform.parent = null;
        // If this gameObject has a RandomMaterial, we should change it here
        if (gameObject.GetComponent<RandomMaterial>() != null)
        {
            gameObject.GetComponent<RandomMaterial>().Randomize();
        }
    }
    public void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {

    }
    void OnDrawGizmos()
    {
        // Editor-only preview. At play time the real floors exist.
        if (Application.isPlaying)
        {
            return;
        }
        Matrix4x4 rotationMatrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
        Gizmos.matrix = rotationMatrix;
        // Bounds are measured again whenever none are cached and floor prefabs are available.
        if(FloorBounds.size == Vector3.zero && Floors != null && Floors.Count > 0)
        {
            RecalculateBounds = true;
        }
        if (RecalculateBounds)
        {
            GameObject randomFloor = Floors[Random.Range(0, Floors.Count)];
            // A temporary floor is spawned only to measure it. DestroyImmediate is needed because
            // this also runs outside play mode.
            GameObject sampleFloor = Instantiate(randomFloor, transform.position, transform.rotation);
            FloorBounds = PrefabAABB.GetChildRendererBounds(sampleFloor);
            DestroyImmediate(sampleFloor);
            RecalculateBounds = false;
        }
        Gizmos.color = Color.red * 0.1f;
        // A random tower previews at FloorNumberMax, one floor more than the tallest random
        // result.
        int count = FloorNumber == 0 ? FloorNumberMax : FloorNumber;
        float heightSoFar = 0.0f;
        for(int i=0; i < count; i++)
        {
            // The Gizmos matrix makes these boxes follow the object's position, rotation and
            // scale. Every box uses one floor's bounds.
            Gizmos.DrawCube(new Vector3(0, heightSoFar + FloorBounds.size.y / 2, 0), FloorBounds.size);
            heightSoFar += FloorBounds.size.y;
        }
    }
}
