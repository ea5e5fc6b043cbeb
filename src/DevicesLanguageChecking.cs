using UnityEngine;

/// <summary>
/// Holds the fonts that localised labels switch to.
/// </summary>
public class DevicesLanguageChecking : MonoBehaviour
{
	public static DevicesLanguageChecking instance;

	public UIFont[] fontReferences;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this) instance = null;
	}
}
