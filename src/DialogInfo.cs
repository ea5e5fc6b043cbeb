using UnityEngine;

/// <summary>
/// One stamp of the daily bonus page; uib_Hide plays its hide tween.
/// </summary>
public class DialogInfo : MonoBehaviour
{
	public UIButtonTween uib_Hide;
}
