using UnityEngine;
using Muneris.AppVersionCheck;

/// <summary>
/// The game's first object: its Awake prepares the save data before any other object reads it,
/// and registers the version check and the SDK log with Muneris.
/// </summary>
public class InitController : MonoBehaviour, IAppVersionCheckCallback
{
	private static InitController _instance;

	// The NewAppVersion Muneris reported, null while there is none.
	public object newAppVersion;

	public static InitController GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
		PlayerData.InitSaves();
		Muneris.Muneris.AddCallback(this);
		Muneris.Muneris.AddCallback(new MunerisLogCallback());
	}

	public void OnNewVersionAvailable(NewAppVersion version)
	{
		newAppVersion = version;
	}
}
