using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Sits on the root of one view. The view comes on when MenuController makes its type the current
/// view or pushes it on the view stack, and goes off when neither holds it any more. It listens to
/// MenuController's events from Awake to OnDestroy, so an inactive view still hears them.
/// </summary>
public class UIViewComponent : MonoBehaviour
{
	public static Action<UIViewType> OnTransitionFinished_on;

	public UIViewType viewType;
	/// <summary>
	/// Optional transition, played forward as the view comes on; the view has come on when it ends.
	/// </summary>
	public UITweener tween;

	private bool _on = false;

	void Awake()
	{
		MenuController.OnViewChanged += onViewChanged;
		MenuController.OnViewAdded += onViewAdded;
		MenuController.OnViewRemoved += onViewRemoved;
	}

	/// <summary>
	/// Views start hidden unless MenuController has already brought them on.
	/// </summary>
	void Start()
	{
		if (!_on) gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		MenuController.OnViewChanged -= onViewChanged;
		MenuController.OnViewAdded -= onViewAdded;
		MenuController.OnViewRemoved -= onViewRemoved;
	}

	void onViewChanged(UIViewType oldView, UIViewType newView)
	{
		if (newView == viewType)
			enableView(true);
		else if (oldView == viewType && !MenuController.GetInstance().ContainsView(viewType))
			enableView(false);
	}

	void onViewAdded(UIViewType type)
	{
		if (type == viewType)
			enableView(true);
	}

	void onViewRemoved(UIViewType type)
	{
		if (type == viewType && MenuController.GetInstance().currentView != viewType)
			enableView(false);
	}

	void enableView(bool on)
	{
		if (on == _on) return;
		_on = on;
		gameObject.SetActive(on);
		if (MenuController.OnEnableView != null)
			MenuController.OnEnableView(viewType, on);
		if (on)
		{
			if (tween != null)
			{
				tween.Reset();
				tween.Play(true);
			}
			// Even with no tween it ends on a later frame, after every listener of the state
			// change that brought the view on has run.
			StartCoroutine(transitionOn());
		}
		else if (MenuController.OnViewTweeningFinish != null)
		{
			MenuController.OnViewTweeningFinish(viewType, false);
		}
	}

	IEnumerator transitionOn()
	{
		if (tween != null)
			yield return new WaitForSeconds(tween.duration);
		else
			yield return null;
		if (MenuController.OnViewTweeningFinish != null)
			MenuController.OnViewTweeningFinish(viewType, true);
		if (OnTransitionFinished_on != null)
			OnTransitionFinished_on(viewType);
	}
}
