/*
 * Scales a rectangle from screen fractions to pixels: (0.5, 0.25, 0.5, 0.5) on 1920×1080 gives
 * (960, 270, 960, 540).
 */
using UnityEngine;

public static class ScreenHelper
{
	public static Rect screenRect(float tx, float ty, float tw, float th)
	{
		float tempX = tx * Screen.width;
		float tempY = ty * Screen.height;
		float tempW = tw * Screen.width;
		float tempH = th * Screen.height;

		return new Rect (tempX, tempY, tempW, tempH);
	}
}
