/*
 * Makes sure the object has a Highlighter and switches on occluder mode each time the component is
 * enabled.
 */
using UnityEngine;

namespace HighlightingSystem
{
	public class HighlighterOccluder : MonoBehaviour
	{
        private Highlighter h;

        void Awake()
        {
            h = GetComponent<Highlighter>();
            if (h == null)
                h = gameObject.AddComponent<Highlighter>();
        }

        void OnEnable() {
			h.OccluderOn();
		}
	}

}
