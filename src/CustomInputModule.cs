using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Menu input for keyboard and gamepad: "Horizontal"/"Vertical" send move events to the selected
/// object (so the selection moves, and sliders and scroll menus step), "Submit"/"Cancel" send
/// submit and cancel to it. It also notes when the mouse moves, since the pointer then drives the
/// menus until the next keyboard or gamepad move.
/// </summary>
public class CustomInputModule : BaseInputModule
{
	/// <summary>
	/// Selected when a move comes in while nothing is selected.
	/// </summary>
	public GameObject FirstSelectedGameObject;
	/// <summary>
	/// Seconds a held direction waits before it moves again.
	/// </summary>
	public float RepeatDelay = 0.4f;

	internal bool MouseMoved;

	private Vector3 lastMousePosition;
	private MoveDirection lastMove = MoveDirection.None;
	private float nextMoveTime;

	public Selectable SelectedByGamepad
	{
		get
		{
			GameObject selected = eventSystem.currentSelectedGameObject;
			return selected == null ? null : selected.GetComponent<Selectable>();
		}
	}

	/// <summary>
	/// Selects the given selectable; null clears the selection.
	/// </summary>
	public void SetSelected(Selectable selectable)
	{
		eventSystem.SetSelectedGameObject(selectable == null ? null : selectable.gameObject, GetBaseEventData());
	}

	public override void ActivateModule()
	{
		lastMousePosition = Input.mousePosition;
	}

	public override void Process()
	{
		if (Input.mousePosition != lastMousePosition)
		{
			MouseMoved = true;
			lastMousePosition = Input.mousePosition;
		}
		if (!eventSystem.sendNavigationEvents)
		{
			return;
		}
		SendMove();
		if (Input.GetButtonDown("Submit"))
		{
			ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, GetBaseEventData(), ExecuteEvents.submitHandler);
		}
		if (Input.GetButtonDown("Cancel"))
		{
			ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, GetBaseEventData(), ExecuteEvents.cancelHandler);
		}
	}

	/// <summary>
	/// One move per push; a held direction repeats every RepeatDelay seconds of real time, so it
	/// also works while the game is paused.
	/// </summary>
	private void SendMove()
	{
		float x = Input.GetAxisRaw("Horizontal");
		float y = Input.GetAxisRaw("Vertical");
		MoveDirection move = DetermineMoveDirection(x, y);
		if (move == MoveDirection.None)
		{
			lastMove = MoveDirection.None;
			return;
		}
		if (move == lastMove && Time.unscaledTime < nextMoveTime)
		{
			return;
		}
		lastMove = move;
		nextMoveTime = Time.unscaledTime + RepeatDelay;
		MouseMoved = false;

		GameObject selected = eventSystem.currentSelectedGameObject;
		if (selected == null || !selected.activeInHierarchy)
		{
			eventSystem.SetSelectedGameObject(FirstSelectedGameObject, GetBaseEventData());
			return;
		}
		ExecuteEvents.Execute(selected, GetAxisEventData(x, y, 0.6f), ExecuteEvents.moveHandler);
	}
}
