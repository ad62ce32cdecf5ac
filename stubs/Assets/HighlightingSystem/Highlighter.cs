// Replacement for the HighlightingSystem package (Highlighter): a small working stand-in written from the game's calls; it keeps the highlight state and draws nothing.
using UnityEngine;

namespace HighlightingSystem
{
	/// <summary>
	/// The outline state of its object: a one-frame highlight (On), a constant one, a flashing one,
	/// see-through (drawn through other objects) and occluder (hides outlines behind it).
	/// CurrentColor gives what it shows now; the one-frame highlight wins over flashing, flashing
	/// over constant.
	/// </summary>
	public class Highlighter : MonoBehaviour
	{
		public bool SeeThrough = true;
		public bool Occluder;
		public bool Constant;
		public bool Flashing;

		private Color m_OnceColor;
		private int m_OnceFrame = -1;
		private Color m_ConstantColor;
		private Color m_FlashingFrom;
		private Color m_FlashingTo;
		private float m_FlashingFrequency;

		public Color CurrentColor
		{
			get
			{
				if (m_OnceFrame == Time.frameCount)
				{
					return m_OnceColor;
				}
				if (Flashing)
				{
					return Color.Lerp(m_FlashingFrom, m_FlashingTo, 0.5f * Mathf.Sin(Time.realtimeSinceStartup * Mathf.PI * 2f * m_FlashingFrequency) + 0.5f);
				}
				Color c = m_ConstantColor;
				if (!Constant)
				{
					c.a = 0f;
				}
				return c;
			}
		}

		/// <summary>
		/// Highlights for this frame only.
		/// </summary>
		public void On(Color color)
		{
			m_OnceColor = color;
			m_OnceFrame = Time.frameCount;
		}

		public void ConstantOnImmediate(Color color)
		{
			m_ConstantColor = color;
			Constant = true;
		}

		public void FlashingOn(Color color1, Color color2, float frequency)
		{
			m_FlashingFrom = color1;
			m_FlashingTo = color2;
			m_FlashingFrequency = frequency;
			Flashing = true;
		}

		/// <summary>
		/// Turns every kind of highlight off.
		/// </summary>
		public void Off()
		{
			m_OnceFrame = -1;
			Constant = false;
			Flashing = false;
		}

		public void SeeThroughOn()
		{
			SeeThrough = true;
		}

		public void SeeThroughOff()
		{
			SeeThrough = false;
		}

		public void OccluderOn()
		{
			Occluder = true;
		}
	}
}
