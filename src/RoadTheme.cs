using System;
using UnityEngine;

/// <summary>
/// One road theme as set in the scene: its title, music and background colour.
/// </summary>
[Serializable]
public class RoadTheme
{
	public string themeName;
	public int themeIndex;
	public string BGM;
	public Color backGroundColor;
}
