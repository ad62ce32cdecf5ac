/*
 * Makes sure the object has a Highlighter, adding one in Awake if needed. Start then sets it
 * flashing between transparent and opaque red at frequency 3.
 */
using UnityEngine;

namespace HighlightingSystem
{
    public class CSHighlighterController : MonoBehaviour
    {
        protected Highlighter h;

        void Awake()
        {
            h = GetComponent<Highlighter>();
            if (h == null)
                h = gameObject.AddComponent<Highlighter>();
        }

        // Use this for initialization
        void Start()
        {
            h.FlashingOn(new Color(1.0f, 0.0f, 0.0f, 0.0f), new Color(1.0f, 0.0f, 0.0f, 1.0f), 3.0f);
        }

    }

}
