// Replacement for the bl_Notifier package (bl_Notifier, its on-screen panel): a small working stand-in written from the game's calls.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The panel that shows the oldest notification on screen in its Title and Content texts. Its
/// NextButton, when set, is shown while more notifications wait, and a click on it dismisses the
/// one shown.
/// </summary>
public class bl_Notifier : MonoBehaviour
{
	public Text Title;
	public Text Content;
	public GameObject NextButton;

	private void Start()
	{
		if (NextButton != null && NextButton.GetComponent<Button>() != null)
		{
			NextButton.GetComponent<Button>().onClick.AddListener(Next);
		}
	}

	private void Update()
	{
		List<Notifier> shown = bl_NotifierManager.Instance.Current;
		Title.text = shown.Count > 0 ? shown[0].m_Title : "";
		Content.text = shown.Count > 0 ? shown[0].m_Text : "";
		if (NextButton != null)
		{
			NextButton.SetActive(shown.Count > 1);
		}
	}

	public void Next()
	{
		List<Notifier> shown = bl_NotifierManager.Instance.Current;
		if (shown.Count > 0)
		{
			shown.RemoveAt(0);
		}
	}
}
