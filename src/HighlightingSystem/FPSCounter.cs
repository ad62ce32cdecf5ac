/*
 * Shows the frame rate in the bottom-right corner, as frames counted divided by time elapsed,
 * refreshed about once per second.
 */
namespace HighlightingSystem
{
	using UnityEngine;

	public class FPSCounter : MonoBehaviour
	{
		private string fps = string.Empty;
		private float frames = 0;
		private const float updateTime = 1.0f;
		private float time = 0.0f;

		void Update()
		{
			time += Time.deltaTime;
			if (time >= updateTime)
			{
				fps = "FPS: " + (frames / time).ToString("f2");
				time = 0.0f;
				frames = 0.0f;
			} 
			frames++;
		}

		void OnGUI()
		{
			GUI.Label(new Rect(Screen.width - 100, Screen.height - 45, 100, 20), fps);
		}

	} 
	
}
