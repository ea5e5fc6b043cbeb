// Stand-in for NGUI's UIButtonTween: on click (or Play) it plays the tweens on tweenTarget and,
// once they have all finished, sends callWhenFinished to eventReceiver.
using UnityEngine;

public class UIButtonTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public bool includeChildren = false;
	public bool resetOnPlay = false;
	public GameObject eventReceiver;
	public string callWhenFinished;
	int mPending;

	void OnClick()
	{
		if (enabled) Play(true);
	}

	public void Play(bool forward)
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		if (!go.activeInHierarchy) return;
		UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
		mPending = tweens.Length;
		foreach (UITweener tw in tweens)
		{
			tw.Play(forward);
			if (resetOnPlay) tw.Reset();
			tw.onFinished = OnTweenFinished;
		}
		// With nothing to play, the button's work is done at once.
		if (mPending == 0) Finish();
	}

	void OnTweenFinished(UITweener tw)
	{
		if (--mPending == 0) Finish();
	}

	void Finish()
	{
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, null, SendMessageOptions.DontRequireReceiver);
	}
}
