using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class CustomTouchInputModule : StandaloneInputModule
{
	/// <summary>
	/// Set in Awake and cleared on destroy only while it still points to this module.
	/// </summary>
	public static CustomTouchInputModule Instance { get; private set; }

	public event Action<PointerEventData> Move;
	public event Action<PointerEventData> PointerDown;
	public event Action<PointerEventData> PointerUp;

	public GameObject ForceOnlyInteractWithThisObject { get; set; }

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	protected override void ProcessTouchPress(PointerEventData pointerEvent, bool pressed, bool released)
	{
		if (pressed)
		{
			OnPointerDown(pointerEvent);
		}

		// While a forced object is set, presses reach the UI only over that object. If the object
		// can't be hit at its centre (inactive, not a RectTransform, or covered), the lock is
		// ignored so input never gets stuck.
		GameObject forced = ForceOnlyInteractWithThisObject;
		GameObject currentOverGo = pointerEvent.pointerCurrentRaycast.gameObject;
		bool onForced = forced != null && currentOverGo != null && currentOverGo.transform.IsChildOf(forced.transform);

		if (forced == null || onForced || !CanBePressed(forced))
		{
			// Computed before the base call because the base release handling clears pointerPress.
			bool clicks = released && pointerEvent.eligibleForClick && pointerEvent.pointerPress != null &&
						  pointerEvent.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);

			base.ProcessTouchPress(pointerEvent, pressed, released);

			// A completed click on the forced object lifts the lock, unless a handler set a
			// different lock during that click.
			if (clicks && onForced && ForceOnlyInteractWithThisObject == forced)
			{
				ForceOnlyInteractWithThisObject = null;
			}
		}
		else if (released)
		{
			// a touch somewhere else while the lock is set: let the pointer go without a click
			pointerEvent.eligibleForClick = false;
			base.ProcessTouchPress(pointerEvent, false, true);
		}

		if (released)
		{
			OnPointerUp(pointerEvent);
		}
	}

	protected override void ProcessMove(PointerEventData pointerEvent)
	{
		base.ProcessMove(pointerEvent);

		Action<PointerEventData> handler = Move;
		if (handler != null)
		{
			handler(pointerEvent);
		}
	}

	protected override void ProcessDrag(PointerEventData pointerEvent)
	{
		// a move the menu has used (a swipe between the tabs) is not a drag or a click of the UI below it
		if (pointerEvent.used)
		{
			// Sends pointer-up so the pressed object leaves its pressed state, then clears the
			// press so the release gives no click.
			if (pointerEvent.pointerPress != null)
			{
				ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
			}
			pointerEvent.eligibleForClick = false;
			pointerEvent.pointerPress = null;
			pointerEvent.rawPointerPress = null;
			return;
		}

		base.ProcessDrag(pointerEvent);
	}

	/// <summary>
	/// True only when the topmost raycast hit at the centre of target's world rect is target or one
	/// of its children.
	/// </summary>
	private bool CanBePressed(GameObject target)
	{
		var rectTransform = target.transform as RectTransform;
		if (rectTransform == null || !target.activeInHierarchy)
		{
			return false;
		}

		var corners = new Vector3[4];
		rectTransform.GetWorldCorners(corners);
		var pointer = new PointerEventData(eventSystem) { position = (corners[0] + corners[2]) * 0.5f };
		var results = new List<RaycastResult>();
		eventSystem.RaycastAll(pointer, results);
		return results.Count > 0 && results[0].gameObject.transform.IsChildOf(target.transform);
	}

	private void OnPointerDown(PointerEventData pointerEvent)
	{
		Action<PointerEventData> handler = PointerDown;
		if (handler != null)
		{
			handler(pointerEvent);
		}
	}

	private void OnPointerUp(PointerEventData pointerEvent)
	{
		Action<PointerEventData> handler = PointerUp;
		if (handler != null)
		{
			handler(pointerEvent);
		}
	}
}
