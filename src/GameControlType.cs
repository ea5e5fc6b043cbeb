/// <summary>
/// Swipe (the default) takes swipes, arrow keys and taps; Button only the on-screen pad; Tilt
/// ignores the pad.
/// </summary>
public enum GameControlType
{
	Swipe,
	Button,
	Tilt
}
