/*
 * Drives a full-screen black overlay fade for a loading screen. Enabling the component restarts a
 * fade from transparent to opaque, and reaching full opacity stops the fade and shows the loading
 * text. EndFade starts a fade back out and hides the text and background. Each enable also clears
 * the text and picks a random background sprite.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour {

	public Image fade;
	public Image background;
	public Text loadingText;
	public Sprite[] LoadingImages;

	float time;
	int counter;
	int fadeDir = 1;
	float alpha = 1;
	float fadeCounter;
	internal float fadeSpeed = 0.5f;

	// Use this for initialization
	void Start () {
	
	}

	void FixedUpdate(){
		if (alpha <= 1f && fadeDir > 0) {
			fadeCounter += Time.deltaTime;
			// fadeSpeed is the fade's length in seconds: with 0.5, alpha reaches 0.5 after 0.25 s.
			alpha = fadeCounter / fadeSpeed;
		}

		if (alpha >= 0f && fadeDir < 0) {
			fadeCounter += Time.deltaTime;
			alpha = 1f - (fadeCounter / fadeSpeed);
		}

		alpha = Mathf.Clamp (alpha, 0, 1);

		if (alpha == 1) {
			fadeDir = 0;
			loadingText.gameObject.SetActive(true);
		}

		Color fadeColor = new Color(0f, 0f, 0f, alpha);
		if (fade != null) {
			fade.color = fadeColor;
		}
	}

	void OnEnable() {
		alpha = 0;
		fadeDir = 1;
		fadeCounter = 0;
		SetLoadingText (string.Empty);
		SetLoadingScreenImage ();
		background.gameObject.SetActive (false);
		loadingText.gameObject.SetActive (false);
	}

	public void SetLoadingScreenImage() 
	{
		if(LoadingImages.Length > 0)
			SetLoadingScreenImage (LoadingImages [Random.Range (0, LoadingImages.Length)]);
	}

	public void SetLoadingScreenImage(Sprite s)
	{
		background.sprite = s;
	}

	public void SetLoadingText(string s)
	{
		loadingText.text = s;
	}

	public void EndFade() 
	{
		fadeDir = -1;
		fadeCounter = 0;
		background.gameObject.SetActive(false);
		loadingText.gameObject.SetActive(false);
	}
}
