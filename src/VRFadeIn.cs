using UnityEngine;
using UnityEngine.UI;
using NewtonVR;


public class VRFadeIn : MonoBehaviour {

	//bool variables used for fading the screen when teleporting the player
    public static bool FadingIn;
    public static bool FadingOut;
    
    /// <summary>
    /// Set NewPosition before setting FadingIn, because it is read when the fade peaks.
    /// </summary>
    public static Vector3 NewPosition;
	Image FadeImage;
    public static AudioSource TeleportSound;
	
	// Use this for initialization
	void Start () 
	{
		FadeImage = GetComponent<Image>();
        TeleportSound = GetComponent<AudioSource>();
	
	}
	
	// Update is called once per frame
	void Update () 
	{

		//Start fading the object in based on the FadingIn bool
		if(FadingIn)
		{

			// Alpha rises 0.1 per frame, so reaching full black takes about ten frames.
			FadeImage.color = new Color(0,0,0, FadeImage.color.a+0.1f);

			//Once the FadeImage's alpha is over .99 (Max alpha = 1) move the player and start fading out
			if(FadeImage.color.a > 0.99f)
			{

				FadingIn = false;
				FadingOut = true;

				// The player moves only while the screen is fully black, which hides the jump.
				NVRPlayer.Instance.gameObject.transform.position = NewPosition;

			}

		}

		//Start fading object out based on the FadingOut bool
        else if (FadingOut)
        {

            FadeImage.color = new Color(0, 0, 0, FadeImage.color.a - 0.1f);

			//End fading once the FadeImage's alpha is <= 0 (Min alpha = 0)
            if (FadeImage.color.a <= 0)
            {

                FadingOut = false;


            }

        }
	
	}
}
