using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lays out a custom city when its object is activated: cityWidth x cityHeight lot units (each one
/// Normal block) inside a ring road, cut by innerRoadIterations roads along random rows or columns.
/// The lots between roads become RandomBlocks (Normal, LongBlock, Large or Park); every road gets a
/// lane each way (CustomVehicleWaypoints), every junction sidewalk corners (PedestrianNodes linked
/// along the roads and across them), a Walkway over each road leaving it and a TrafficController.
/// Then the Engine populates the level.
/// </summary>
public class LevelGenerator : MonoBehaviour
{
	public int cityWidth = 10;
	public int cityHeight = 10;
	public int innerRoadIterations = 6;

	const float RoadWidth = 24;
	const float LaneOffset = 4;		//lane centre from the road's centre line
	const float CornerOffset = 10;	//sidewalk corners from the junction centre; crossings run between them
	const float StopOffset = 14;	//lane waypoints just outside a crossing
	const float EntryOffset = 7;	//lane waypoints just inside a crossing

	// Arms of a junction: east, north, west, south. Arm d runs between corners d and (d + 3) % 4.
	static readonly Vector3[] ArmDirections = { Vector3.right, Vector3.forward, Vector3.left, Vector3.back };
	static readonly Vector3[] CornerSigns = { new Vector3(1, 0, 1), new Vector3(-1, 0, 1), new Vector3(-1, 0, -1), new Vector3(1, 0, -1) };
	static readonly BlockSizeType[] LotSizes = { BlockSizeType.Normal, BlockSizeType.LongBlock, BlockSizeType.Large, BlockSizeType.Park };

	void Start()
	{
		if (Engine.Instance.Seed != 0)
			Random.InitState(Engine.Instance.Seed);
		bool[] roadsX = PickRoads(cityWidth), roadsZ = PickRoads(cityHeight);
		for (int i = 0; i < innerRoadIterations; i++)
		{
			bool alongZ = Random.Range(0, 2) == 0;
			bool[] roads = alongZ ? roadsX : roadsZ;
			if (roads.Length > 2)
				roads[Random.Range(1, roads.Length - 1)] = true;
		}
		float lot = RandomBlock.GetBlockSize(BlockSizeType.Normal).x;
		float[] lotsX, lotsZ;
		List<float> roadCentresX, roadCentresZ;
		float sizeX = Layout(roadsX, lot, out lotsX, out roadCentresX);
		float sizeZ = Layout(roadsZ, lot, out lotsZ, out roadCentresZ);

		foreach (float x in roadCentresX)
			MakeRoad(new Vector3(x, 0, 0), new Vector3(RoadWidth, 0.2f, sizeZ));
		foreach (float z in roadCentresZ)
			MakeRoad(new Vector3(0, 0, z), new Vector3(sizeX, 0.2f, RoadWidth));
		PlaceLots(roadsX, roadsZ, lotsX, lotsZ, lot);
		BuildJunctions(roadCentresX, roadCentresZ);

		Engine.Instance.GenerateLevel();
	}

	/// <summary>Roads between lot units: true at the outer edges only, so far.</summary>
	static bool[] PickRoads(int units)
	{
		bool[] roads = new bool[units + 1];
		roads[0] = roads[units] = true;
		return roads;
	}

	/// <summary>
	/// Positions along one axis, centred on 0: where each lot unit starts and where each road runs.
	/// Returns the whole length.
	/// </summary>
	static float Layout(bool[] roads, float lot, out float[] lotStarts, out List<float> roadCentres)
	{
		int units = roads.Length - 1;
		lotStarts = new float[units];
		roadCentres = new List<float>();
		float cursor = 0;
		for (int b = 0; b <= units; b++)
		{
			if (roads[b])
			{
				roadCentres.Add(cursor + RoadWidth / 2);
				cursor += RoadWidth;
			}
			if (b < units)
			{
				lotStarts[b] = cursor;
				cursor += lot;
			}
		}
		for (int i = 0; i < units; i++)
			lotStarts[i] -= cursor / 2;
		for (int i = 0; i < roadCentres.Count; i++)
			roadCentres[i] -= cursor / 2;
		return cursor;
	}

	void MakeRoad(Vector3 centre, Vector3 size)
	{
		GameObject road = GameObject.CreatePrimitive(PrimitiveType.Cube);
		road.name = "Road";
		road.transform.SetParent(transform, false);
		road.transform.localPosition = centre - new Vector3(0, size.y / 2, 0);
		road.transform.localScale = size;
	}

	/// <summary>Covers every lot unit with a RandomBlock of a random size that fits between the roads.</summary>
	void PlaceLots(bool[] roadsX, bool[] roadsZ, float[] lotsX, float[] lotsZ, float lot)
	{
		bool[,] filled = new bool[cityWidth, cityHeight];
		List<BlockSizeType> fitting = new List<BlockSizeType>();
		for (int z = 0; z < cityHeight; z++)
		{
			for (int x = 0; x < cityWidth; x++)
			{
				if (filled[x, z])
					continue;
				fitting.Clear();
				foreach (BlockSizeType size in LotSizes)
				{
					if (Fits(size, x, z, lot, roadsX, roadsZ, filled))
						fitting.Add(size);
				}
				BlockSizeType chosen = fitting[Random.Range(0, fitting.Count)];
				Vector3 footprint = RandomBlock.GetBlockSize(chosen);
				int w = Mathf.RoundToInt(footprint.x / lot), h = Mathf.RoundToInt(footprint.z / lot);
				for (int i = x; i < x + w; i++)
				{
					for (int j = z; j < z + h; j++)
						filled[i, j] = true;
				}
				Vector3 centre = new Vector3(lotsX[x] + footprint.x / 2, 0, lotsZ[z] + footprint.z / 2);
				Make<RandomBlock>("RandomBlock", centre, Quaternion.identity, transform).BlockSize = chosen;
			}
		}
	}

	bool Fits(BlockSizeType size, int x, int z, float lot, bool[] roadsX, bool[] roadsZ, bool[,] filled)
	{
		Vector3 footprint = RandomBlock.GetBlockSize(size);
		int w = Mathf.RoundToInt(footprint.x / lot), h = Mathf.RoundToInt(footprint.z / lot);
		if (x + w > cityWidth || z + h > cityHeight)
			return false;
		for (int i = x; i < x + w; i++)
		{
			for (int j = z; j < z + h; j++)
			{
				if (filled[i, j] || (i > x && roadsX[i]) || (j > z && roadsZ[j]))
					return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Every crossing of two roads: four sidewalk corners, a lane each way on every arm with
	/// waypoints before and after its crossing, a Walkway over each arm and the junction's
	/// TrafficController.
	/// </summary>
	void BuildJunctions(List<float> roadCentresX, List<float> roadCentresZ)
	{
		int countX = roadCentresX.Count, countZ = roadCentresZ.Count;
		Transform graph = Make<PedestrianGraph>("PedestrianGraph", Vector3.zero, Quaternion.identity, transform).transform;
		Transform lanes = MakeObject("Lanes", Vector3.zero, Quaternion.identity, transform);
		PedestrianNode[,,] corners = new PedestrianNode[countX, countZ, 4];
		CustomVehicleWaypoint[,,] exits = new CustomVehicleWaypoint[countX, countZ, 4];	//leaving the junction along arm d
		CustomVehicleWaypoint[,,] stops = new CustomVehicleWaypoint[countX, countZ, 4];	//on arm d, before its crossing
		CustomVehicleWaypoint[,,] entries = new CustomVehicleWaypoint[countX, countZ, 4];	//from arm d, past its crossing
		for (int a = 0; a < countX; a++)
		{
			for (int b = 0; b < countZ; b++)
			{
				Vector3 centre = new Vector3(roadCentresX[a], 0, roadCentresZ[b]);
				TrafficController controller = Make<TrafficController>("TrafficController", centre, Quaternion.identity, graph);
				for (int c = 0; c < 4; c++)
				{
					corners[a, b, c] = Make<PedestrianNode>("PedestrianNode", centre + CornerSigns[c] * CornerOffset, Quaternion.identity, graph);
					corners[a, b, c].TrafficController = controller;
				}
				for (int d = 0; d < 4; d++)
				{
					if (!HasArm(a, b, d, countX, countZ))
						continue;
					Vector3 arm = ArmDirections[d];
					Vector3 right = new Vector3(arm.z, 0, -arm.x) * LaneOffset;	//right-hand side of a car driving out along the arm
					exits[a, b, d] = MakeWaypoint(centre + arm * StopOffset + right, arm, lanes);
					stops[a, b, d] = MakeWaypoint(centre + arm * StopOffset - right, -arm, lanes);
					entries[a, b, d] = MakeWaypoint(centre + arm * EntryOffset - right, -arm, lanes);
					stops[a, b, d].nextPoints.Add(entries[a, b, d]);
				}
			}
		}
		for (int a = 0; a < countX; a++)
		{
			for (int b = 0; b < countZ; b++)
			{
				for (int d = 0; d < 4; d++)
				{
					// The corners beside an arm are joined across it, by a crossing where a road leaves.
					PedestrianNode node1 = corners[a, b, d], node2 = corners[a, b, (d + 3) % 4];
					Link(node1, node2);
					if (!HasArm(a, b, d, countX, countZ))
						continue;
					int na = a + (int)ArmDirections[d].x, nb = b + (int)ArmDirections[d].z;
					exits[a, b, d].nextPoints.Add(stops[na, nb, (d + 2) % 4]);
					Walkway walkway = Make<Walkway>("Walkway", (node1.transform.localPosition + node2.transform.localPosition) / 2, Quaternion.identity, graph);
					walkway.PedestrianNode1 = node1;
					walkway.PedestrianNode2 = node2;
					walkway.LeftLane = entries[a, b, d].gameObject;
					walkway.RightLane = exits[a, b, d].gameObject;
					entries[a, b, d].ParentWalkway = stops[a, b, d].ParentWalkway = exits[a, b, d].ParentWalkway = walkway;
					// Sidewalks along the road to the next junction, each road once (from its west or south end).
					if (d == 0)
					{
						Link(corners[a, b, 0], corners[na, nb, 1]);
						Link(corners[a, b, 3], corners[na, nb, 2]);
					}
					else if (d == 1)
					{
						Link(corners[a, b, 0], corners[na, nb, 3]);
						Link(corners[a, b, 1], corners[na, nb, 2]);
					}
					// A car that came in from another arm may drive out along this one.
					for (int from = 0; from < 4; from++)
					{
						if (from != d && HasArm(a, b, from, countX, countZ))
							entries[a, b, from].nextPoints.Add(exits[a, b, d]);
					}
				}
			}
		}
	}

	static bool HasArm(int a, int b, int d, int countX, int countZ)
	{
		int na = a + (int)ArmDirections[d].x, nb = b + (int)ArmDirections[d].z;
		return na >= 0 && na < countX && nb >= 0 && nb < countZ;
	}

	CustomVehicleWaypoint MakeWaypoint(Vector3 position, Vector3 heading, Transform parent)
	{
		return Make<CustomVehicleWaypoint>("CustomVehicleWaypoint", position, Quaternion.LookRotation(heading), parent);
	}

	static void Link(PedestrianNode node1, PedestrianNode node2)
	{
		node1.Neighbours.Add(node2.gameObject);
		node2.Neighbours.Add(node1.gameObject);
	}

	/// <summary>A new object under parent at this local position and rotation.</summary>
	static Transform MakeObject(string name, Vector3 localPosition, Quaternion localRotation, Transform parent)
	{
		Transform made = new GameObject(name).transform;
		made.SetParent(parent, false);
		made.localPosition = localPosition;
		made.localRotation = localRotation;
		return made;
	}

	static T Make<T>(string name, Vector3 localPosition, Quaternion localRotation, Transform parent) where T : Component
	{
		return MakeObject(name, localPosition, localRotation, parent).gameObject.AddComponent<T>();
	}
}
