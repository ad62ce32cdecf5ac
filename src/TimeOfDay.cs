/*
 * On Start, sets up the scene for time slot 1 (day), 2 (arvo values) or 3 (night). Each slot sets
 * the sky texture offset, switches on its sky objects, and sets the ambient light, water colour
 * and sun intensity. It then calls Swap on each listed TimeOfDayMatSwap, but those calls change
 * materials only in slot 3, because Swap checks the slot.
 */
using UnityEngine;

public class TimeOfDay : MonoBehaviour 
{
    public bool randomize;
    /// <summary>
    /// Valid values are 1 to 3; with randomize off, any other value leaves the scene as it is.
    /// </summary>
    public int timeSlot = 1;

	public MeshRenderer skyDome;
	public GameObject stars1;
	public GameObject stars2;
	public GameObject sun;
	public GameObject moon;

	public MeshRenderer water;

	public Light sunlight;
	public Color dayColour;
	public Color arvoColour;
	public Color nightColour;

	public Color dayWater;
	public Color arvoWater;
	public Color nightWater;

	public float dayBrightness = 1.2f;
	public float arvoBrightness = 1.0f;
	public float nightBrightness = 0.6f;

	public TimeOfDayMatSwap[] forceSwaps;

	void Start() 
	{
        if (randomize)
        {
            // Integer Random.Range excludes 4, so it gives 1, 2 or 3 with equal chance.
            timeSlot = Random.Range(1, 4);
        }

		if (timeSlot == 1) 
		{
			skyDome.material.SetTextureOffset("_MainTex", new Vector2(0.0f, 0.0f));
			// Sky objects are only switched on here; those belonging to other slots keep whatever
			// state they start in.
			sun.SetActive(true);

			RenderSettings.ambientLight = dayColour;

			// water is optional, and a null value skips the tint.
			if (water != null) 
			{
				water.material.SetColor("_Color", dayWater);
			}

			sunlight.intensity = dayBrightness;

			// Each listed swapper is called here, after timeSlot is final; its own Awake leaves it to
			// this.
			foreach(TimeOfDayMatSwap t in forceSwaps)
			{
				t.Swap();
			}
		}
		else if (timeSlot == 2) 
		{

			skyDome.material.SetTextureOffset("_MainTex", new Vector2(0.2f, 0.0f));
			sun.SetActive(true);
			stars1.SetActive(true);

			RenderSettings.ambientLight = arvoColour;

			if (water != null) 
			{
				water.material.SetColor("_Color", arvoWater);
			}

			sunlight.intensity = arvoBrightness;

			foreach(TimeOfDayMatSwap t in forceSwaps)
			{
				t.Swap();
			}
		}
		else if (timeSlot == 3) 
		{

			skyDome.material.SetTextureOffset("_MainTex", new Vector2(0.35f, 0.0f));
			moon.SetActive(true);
			stars2.SetActive(true);

			RenderSettings.ambientLight = nightColour;

			if (water != null) 
			{
				water.material.SetColor("_Color", nightWater);
			}

			sunlight.intensity = nightBrightness;

			foreach(TimeOfDayMatSwap t in forceSwaps)
			{
				t.Swap();
			}
		}	
	}
}
