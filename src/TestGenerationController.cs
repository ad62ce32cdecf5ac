/*
 * Holds the level type and size choices in static fields, so they outlive this object and scene
 * loads. The type defaults to City and the size to Mid. UI buttons call the Switch methods. Create
 * picks the generator for the type and writes the size's grid and road iteration values to its
 * LevelGenerator. It then turns on the generator and the engine and hides the menu and this
 * object. When cameFromLevelSelect is set, Start calls Create at once instead of showing the menu
 * canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestGenerationController : MonoBehaviour {
	public static Type type;
	public enum Type
	{
		City,
		Rural,
		Suburbia,
		Casino
	}
	public static Size size = Size.Mid;
	public enum Size
	{
		Small,
		Mid,
		Long,
		Big,
		Huge
	}
	public static bool cameFromLevelSelect;

	public GameObject canvas;
	public GameObject engine;
	public GameObject genCity;
	public GameObject genRural;
	public GameObject genSuburbia;
	public GameObject genCasino;

	public void SwitchToCity()
	{
		type = Type.City;
	}

	public void SwitchToRural()
	{
		type = Type.Rural;
	}

	public void SwitchToSuburbia()
	{
		type = Type.Suburbia;
	}

	public void SwitchToCasino()
	{
		type = Type.Casino;
	}

	public void SwitchToSmall()
	{
		size = Size.Small;
	}

	public void SwitchToMid()
	{
		size = Size.Mid;
	}

	public void SwitchToLong()
	{
		size = Size.Long;
	}

	public void SwitchToBig()
	{
		size = Size.Big;
	}

	public void SwitchToHuge()
	{
		size = Size.Huge;
	}

	// Use this for initialization
	void Start () {
		// Coming from level select skips the menu and uses the stored static choices.
		if (cameFromLevelSelect == true)
		{
			Create();
			return;
		}
		canvas.SetActive(true);
	}

	public void Create()
	{
		GameObject genObj = null;
		switch (type)
		{
			case Type.City:
				genObj = genCity;
				break;
			case Type.Rural:
				genObj = genRural;
				break;
			case Type.Suburbia:
				genObj = genSuburbia;
				break;
			case Type.Casino:
				genObj = genCasino;
				break;
		}

		LevelGenerator generator = genObj.GetComponent<LevelGenerator>();
		// Each size sets width, height and road iterations together. Long is the only one that is
		// not square, at 6 by 14.
		switch (size)
		{
			case Size.Small:
				{
					generator.cityWidth = 5;
					generator.cityHeight = 5;
					generator.innerRoadIterations = 3;
					break;
				}
			case Size.Mid:
				{
					generator.cityWidth = 10;
					generator.cityHeight = 10;
					generator.innerRoadIterations = 6;
					break;
				}
			case Size.Long:
				{
					generator.cityWidth = 6;
					generator.cityHeight = 14;
					generator.innerRoadIterations = 6;
					break;
				}
			case Size.Big:
				{
					generator.cityWidth = 15;
					generator.cityHeight = 15;
					generator.innerRoadIterations = 12;
					break;
				}
			case Size.Huge:
				{
					generator.cityWidth = 20;
					generator.cityHeight = 20;
					generator.innerRoadIterations = 20;
					break;
				}
		}

		// The generator gets its settings before it is activated. Deactivating this object last
		// stops its own behaviour once the level is built.
		genObj.SetActive(true);
		engine.SetActive(true);
		canvas.SetActive(false);
		this.gameObject.SetActive(false);
	}
}
