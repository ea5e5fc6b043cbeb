using UnityEngine;

/// <summary>
/// Holds the app config of each store build; the current one is the config of currentPlatform.
/// </summary>
public class AppConfigController : MonoBehaviour
{
	[System.Serializable]
	public class AppConfig
	{
		public Platform platform;
		public string version;
		public string productSKUPrefix;
		public string quitAppDesc1;
		public string quitAppConfirmText;
		public string quitAppCancelText;
		public string privacyPolicyLink;
		public string facebookPageLink;
	}

	private static AppConfigController _instance;

	public Platform currentPlatform;
	public AppConfig[] appConfigs;

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// Null when there is no controller or no config for its platform.
	/// </summary>
	public static AppConfig GetCurrentAppConfig()
	{
		if (_instance == null || _instance.appConfigs == null)
			return null;
		foreach (AppConfig config in _instance.appConfigs)
		{
			if (config.platform == _instance.currentPlatform)
				return config;
		}
		return null;
	}
}
