/*
 * Keeps a static reference to the most recently awoken Tutorial and, at start, hides the on-screen
 * X and Next buttons in gamepad mode, also clearing the child notifier's Next button.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour {

	public static Tutorial Instance;
    public GameObject XButton;
    public GameObject NextButton;

    bl_Notifier notifier;

	// Use this for initialization
    public void Awake()
    {
        Instance = this;
    }

	void Start () {
        notifier = GetComponentInChildren<bl_Notifier>();

        if (Engine.Instance.GamepadMode)
        {
            XButton.SetActive(false);
            NextButton.SetActive(false);
            if (notifier != null)
            {
                notifier.NextButton = null;
            }
        }

        ToString();
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
