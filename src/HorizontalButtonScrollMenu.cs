using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A one-line option picker: shows the current entry of Content in Label; its left and right
/// buttons, or left and right moves while it is selected, step through the entries (wrapping).
/// Up and down moves leave it as from any selectable.
/// </summary>
public class HorizontalButtonScrollMenu : Selectable
{
	public List<string> Content = new List<string>();
	public Text Label;
	public Button LeftButton;
	public Button RightButton;

	private int currentIndex;

	public int CurrentIndex
	{
		get { return currentIndex; }
		set
		{
			currentIndex = Content.Count == 0 ? 0 : Mathf.Clamp(value, 0, Content.Count - 1);
			Label.text = Content.Count == 0 ? string.Empty : Content[currentIndex];
		}
	}

	protected override void Awake()
	{
		base.Awake();
		LeftButton.onClick.AddListener(() => Step(-1));
		RightButton.onClick.AddListener(() => Step(1));
		CurrentIndex = currentIndex;
	}

	public void SetContent(List<string> content)
	{
		Content = content;
		CurrentIndex = currentIndex;
	}

	public override void OnMove(AxisEventData eventData)
	{
		if (eventData.moveDir == MoveDirection.Left)
		{
			Step(-1);
		}
		else if (eventData.moveDir == MoveDirection.Right)
		{
			Step(1);
		}
		else
		{
			base.OnMove(eventData);
		}
	}

	private void Step(int by)
	{
		if (Content.Count > 0)
		{
			CurrentIndex = (currentIndex + by + Content.Count) % Content.Count;
		}
	}
}
