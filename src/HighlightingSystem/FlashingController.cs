/*
 * Waits flashingDelay seconds, then starts the Highlighter flashing between the start and end
 * colours at flashingFrequency, after the base controller's own Start.
 */
namespace HighlightingSystem
{

	using UnityEngine;
	using System.Collections;

	public class FlashingController : HighlighterController
	{
		public Color flashingStartColor = Color.blue;
		public Color flashingEndColor = Color.cyan;
		public float flashingDelay = 2.5f;
		public float flashingFrequency = 2.0f;
		
		void Start()
		{
			base.Start();
			StartCoroutine(DelayFlashing());
		}

		protected IEnumerator DelayFlashing()
		{
			yield return new WaitForSeconds(flashingDelay);
			h.FlashingOn(flashingStartColor, flashingEndColor, flashingFrequency);
		}
	}

}
