// Stand-in for NGUI's TweenColor, TweenScale and TweenTransform: each lerps its property by the
// tweener's factor.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	UIWidget mWidget;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
		if (mWidget != null) mWidget.color = Color.Lerp(from, to, factor);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}
}

public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;
	bool mCached;
	Vector3 mPos, mScale;

	/// <summary>
	/// Unlike NGUI, which also slerps rotation between the two transforms, this stub tweens only
	/// position and scale.
	/// </summary>
	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null) return;
		if (from == null && !mCached) { mCached = true; mPos = transform.position; mScale = transform.localScale; }
		Vector3 pos = from != null ? from.position : mPos;
		Vector3 scale = from != null ? from.localScale : mScale;
		transform.position = pos * (1f - factor) + to.position * factor;
		transform.localScale = scale * (1f - factor) + to.localScale * factor;
	}
}
