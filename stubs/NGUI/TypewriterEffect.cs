// Stand-in for NGUI's TypewriterEffect: reveals its label's text a character at a time, then
// removes itself.
using UnityEngine;

public class TypewriterEffect : MonoBehaviour
{
	public int charsPerSecond = 40;
	UILabel mLabel;
	string mText;
	int mOffset;
	float mNextChar;

	void Update()
	{
		if (mLabel == null) { mLabel = GetComponent<UILabel>(); mText = mLabel.text ?? ""; }
		if (mOffset < mText.Length)
		{
			if (mNextChar > Time.time) return;
			float delay = 1f / Mathf.Max(1, charsPerSecond);
			char c = mText[mOffset];
			if (c == '.' || c == '\n' || c == '!' || c == '?') delay *= 4f;
			mNextChar = Time.time + delay;
			mLabel.text = mText.Substring(0, ++mOffset);
		}
		else Destroy(this);
	}
}
