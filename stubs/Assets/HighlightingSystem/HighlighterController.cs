// Replacement for the HighlightingSystem package (HighlighterController, base of its demo controllers): a small working stand-in written from the game's calls.
using UnityEngine;

namespace HighlightingSystem
{
	/// <summary>
	/// Base of the highlighting demo controllers: finds or adds the object's Highlighter (h) and
	/// keeps its see-through mode as the seeThrough field says.
	/// </summary>
	public class HighlighterController : MonoBehaviour
	{
		public bool seeThrough = true;

		protected Highlighter h;

		protected void Awake()
		{
			h = GetComponent<Highlighter>();
			if (h == null)
			{
				h = gameObject.AddComponent<Highlighter>();
			}
		}

		protected void Start()
		{
			Update();
		}

		protected void Update()
		{
			if (seeThrough)
			{
				h.SeeThroughOn();
			}
			else
			{
				h.SeeThroughOff();
			}
		}
	}
}
