// Stand-in for NGUI's UITweener: advances with the engine's time while enabled, samples through
// OnUpdate(factor, isFinished), and when a one-shot tween ends it disables itself and sends
// callWhenFinished to eventReceiver.
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	internal Action<UITweener> onFinished;

	bool mStarted;
	float mStartTime;
	float mDirection = 1f;
	float mFactor;

	protected void Update()
	{
		if (!mStarted) { mStarted = true; mStartTime = Time.time + delay; }
		if (Time.time < mStartTime) return;

		mFactor += mDirection * (duration > 0f ? 1f / duration : 1000f) * Time.deltaTime;
		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= MathF.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 1f - (mFactor - MathF.Floor(mFactor)); mDirection = -mDirection; }
			else if (mFactor < 0f) { mFactor = -mFactor; mFactor -= MathF.Floor(mFactor); mDirection = -mDirection; }
		}

		if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = Math.Clamp(mFactor, 0f, 1f);
			Sample(mFactor, true);
			enabled = false;
			Action<UITweener> done = onFinished;
			onFinished = null;
			if (done != null) done(this);
			// NGUI passes the tweener as the message argument; this stub passes null.
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, null, SendMessageOptions.DontRequireReceiver);
		}
		else Sample(mFactor, false);
	}

	public void Sample(float factor, bool isFinished)
	{
		float val = Math.Clamp(factor, 0f, 1f);
		switch (method)
		{
			case Method.EaseIn: val = 1f - MathF.Sin(0.5f * MathF.PI * (1f - val)); break;
			case Method.EaseOut: val = MathF.Sin(0.5f * MathF.PI * val); break;
			case Method.EaseInOut: val -= MathF.Sin(val * 2f * MathF.PI) / (2f * MathF.PI); break;
			case Method.BounceIn: val = Bounce(val); break;
			case Method.BounceOut: val = 1f - Bounce(1f - val); break;
		}
		// The eased value goes straight to OnUpdate here, whereas NGUI first runs it through the
		// tweener's animation curve, which this stub lacks.
		OnUpdate(val, isFinished);
	}

	static float Bounce(float v)
	{
		if (v < 0.363636f) return 7.5685f * v * v;
		if (v < 0.727272f) { v -= 0.545454f; return 7.5625f * v * v + 0.75f; }
		if (v < 0.90909f) { v -= 0.818181f; return 7.5625f * v * v + 0.9375f; }
		v -= 0.9545454f;
		return 7.5625f * v * v + 0.984375f;
	}

	/// <summary>
	/// Unlike NGUI, whose Play also runs one Update at once, this stub only sets the direction and
	/// enables the tween.
	/// </summary>
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	public void Reset()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.style = Style.Once;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.onFinished = null;
		comp.enabled = true;
		return comp;
	}
}
