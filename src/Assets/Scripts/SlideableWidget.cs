/*
 * Moves a UI element or plain transform between the position it had when first initialised and
 * that position plus hiddenOffset, either with a coroutine over slideDuration or at once. Sliding
 * in activates the object first, and sliding out deactivates it at the end. A new slide stops any
 * running one, so the last call wins.
 */
using UnityEngine;
using System.Collections;

public class SlideableWidget : MonoBehaviour
{
	[Header("Slide")]
	public Vector2 hiddenOffset = new Vector2(0f, -3000f);
	public float slideDuration = 0.25f;

	private RectTransform rectTransform;
	private Vector2 shownPosition;
	private bool initialized;
	private Coroutine slideRoutine;

	private Vector2 hiddenPosition
	{
		get { return shownPosition + hiddenOffset; }
	}

	void Awake()
	{
		Initialize();
	}

	protected virtual void OnEnable()
	{
		Initialize();
	}

	/// <summary>
	/// The shown position is captured once, on the first of Awake, OnEnable or a slide call, so the
	/// widget must sit at its on-screen place by then.
	/// </summary>
	private void Initialize()
	{
		if (initialized)
			return;

		initialized = true;
		rectTransform = transform as RectTransform;
		shownPosition = GetPosition();
	}

	private Vector2 GetPosition()
	{
		if (rectTransform != null)
			return rectTransform.anchoredPosition;

		return new Vector2(transform.localPosition.x, transform.localPosition.y);
	}

	private void SetPosition(Vector2 position)
	{
		if (rectTransform != null)
			rectTransform.anchoredPosition = position;
		else
			transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
	}

	public virtual void SlideIn(bool fromOutPosition = false)
	{
		Initialize();
		gameObject.SetActive(true);

		if (fromOutPosition)
			SetPosition(hiddenPosition);

		Slide(shownPosition, false);
	}

	public virtual void SlideOut(bool fromInPosition = false)
	{
		// An inactive widget is not drawn, so there is nothing to slide out.
		if (!gameObject.activeSelf)
			return;

		Initialize();

		if (fromInPosition)
			SetPosition(shownPosition);

		Slide(hiddenPosition, true);
	}

	// places the widget out of the screen and deactivates it at once
	protected void HideImmediately()
	{
		Initialize();
		StopSliding();
		SetPosition(hiddenPosition);
		gameObject.SetActive(false);
	}

	private void StopSliding()
	{
		if (slideRoutine != null)
			StopCoroutine(slideRoutine);

		slideRoutine = null;
	}

	private void Slide(Vector2 target, bool deactivateAtEnd)
	{
		StopSliding();

		// A coroutine cannot start on an inactive object, and a zero duration would divide by zero
		// in Sliding, so the target is set directly.
		if (!gameObject.activeInHierarchy || slideDuration <= 0f)
		{
			SetPosition(target);

			if (deactivateAtEnd)
				gameObject.SetActive(false);

			return;
		}

		slideRoutine = StartCoroutine(Sliding(target, deactivateAtEnd));
	}

	private IEnumerator Sliding(Vector2 target, bool deactivateAtEnd)
	{
		Vector2 start = GetPosition();
		float time = 0f;

		while (time < slideDuration)
		{
			// Unscaled time, so the slide ignores Time.timeScale.
			time = Mathf.MoveTowards(time, slideDuration, Time.unscaledDeltaTime);
			SetPosition(Vector2.Lerp(start, target, time / slideDuration));
			yield return null;
		}

		slideRoutine = null;

		if (deactivateAtEnd)
			gameObject.SetActive(false);
	}
}
