using UnityEngine;
using System;
using UnityEngine.UI;
using NewtonVR;

public class VRScore : MonoBehaviour {

	//Number of GMEN captured
	public int GmenCaptured;
	
	//Total number of GMEN
	public int TotalGmen;

	//Seconds left in timer
	double TimeLeft = 0;

	//Reference to text UI
	public Text TimeDisplay;

	//Reference to text UI
	public Text ScoreDisplay;

    public static VRScore Instance;
    bool GameOver;

    public AudioSource BeamSound;
    public AudioSource EndgameSound;

    public GameObject SpaceCraft;
	
	// Use this for initialization
	void Start () 
	{


        Instance = this;
        // The round lasts 120 seconds.
        TimeLeft = 120;

		
	}

    /// <summary>
    /// Only one call per round happens, since GameOver is set first and both callers check it.
    /// </summary>
    void Endgame()
    {

        GameOver = true;

        Engine.Instance.VRMusic.SetActive(false);

        SteamVR_LoadLevel.Begin("VRintro", false, 4.5f, 1.0f, 1, 1, 1);

        EndgameSound.Play();
        BeamSound.Play();
    
    
    }
	
	// Update is called once per frame
	void Update () 
	{
	
		//Update timer with deltatime
		TimeLeft -= Time.deltaTime;

		//Update number of GMEN Captured UI
		ScoreDisplay.text = (GmenCaptured.ToString() + " / " + Engine.Instance.StartPopulation.ToString() + " GMEN");



		
			//If there is still time left on the timer
			if(TimeLeft > 0)
			{
			
                // Only minutes and seconds are shown, so 119.7 s displays as 01:59.
                TimeSpan interval = TimeSpan.FromSeconds(TimeLeft);


				//Output the remaining time into the TimeDisplay text
                TimeDisplay.text = string.Format("{0:D2}:{1:D2}", interval.Minutes, interval.Seconds);
			}
			
			//If time is up set the text to 00:00
			else
			{
            
				TimeDisplay.text = "00:00";
                
                if (!GameOver)
                {

                    Endgame();
                
                }

			
			}

            // Capturing the full starting population ends the round early (once the level is
            // populated, since StartPopulation is 0 until then).
            if (!GameOver && Engine.Instance.LevelGenerated && GmenCaptured == Engine.Instance.StartPopulation)
            {

                Endgame();
            
            }

		
	

            if (GameOver)
            {

                // Each frame the craft closes 10% of its gap to the camera, and y is then
                // overwritten below.
                Vector3 NewPos = Vector3.Lerp(SpaceCraft.transform.position, MaxVREyeCamera.Instance.transform.position, 0.1f);

                // The craft sinks 0.2 units per frame until its height reaches -70, then holds
                // that height.
                if (SpaceCraft.transform.position.y > -70)
                {

                    NewPos.y = SpaceCraft.transform.position.y - 0.2f;

                }

                else
                {

                    NewPos.y = SpaceCraft.transform.position.y;
                
                }

                SpaceCraft.transform.position = NewPos;

            }

	
	}
}
