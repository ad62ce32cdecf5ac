/*
 * Cycles the highlight colour through a spectrum over a period of 1530 steps. At a speed of 200
 * steps per second, one cycle takes 7.65 seconds.
 */
namespace HighlightingSystem
{
	using UnityEngine;

	public class SpectrumController : HighlighterController
	{		
		public float speed = 200.0f;
		private float counter = 0;
		private readonly int period = 1530; // 255+255+255+255+255+255

		void Update()
		{
			base.Update();
			int frame = (int)counter;
			h.ConstantOnImmediate(new Color(GetColorValue(1020, frame), GetColorValue(0, frame), GetColorValue(510, frame), 1.0f));
			counter += Time.deltaTime * speed;
			counter %= period;
		}

		/// <summary>
		/// Each channel follows a trapezoid: it rises over 0–255, holds full until 765, falls to
		/// zero at 1020, then stays off. The offsets shift red, green and blue apart.
		/// </summary>
		private float GetColorValue(int offset, int x)
		{
			int res = 0;
			x = (x - offset) % period;
			if (x < 0)
				x += period;
			if (x < 255)
				res = x;
			if (x >= 255 && x < 765)
				res = 255;
			if (x >= 765 && x < 1020)
				res = 1020 - x;
			return res / 255.0f;
		}
	}

}
