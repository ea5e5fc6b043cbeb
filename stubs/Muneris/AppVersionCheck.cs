// Stand-in for the Muneris SDK's app version check: a new version exists only when the local
// configuration has a "newVersion" entry; it is reported to each version-check listener as it
// registers. Not the real SDK.
using System.Collections;
using UnityEngine;

namespace Muneris.AppVersionCheck
{
	public interface IAppVersionCheckCallback : IMunerisCallback { void OnNewVersionAvailable(NewAppVersion newAppVersion); }

	public class NewAppVersion
	{
		public string Version;
		public bool IsCriticalUpdate;
		public string Url;
		public void GoToAppStore() { Application.OpenURL(Url); }
		public override string ToString() { return "NewAppVersion " + Version + (IsCriticalUpdate ? " (critical)" : ""); }
	}

	public static class AppVersionCheck
	{
		internal static void Report(IAppVersionCheckCallback callback)
		{
			if (!(global::Muneris.Muneris.Config("newVersion") is Hashtable h)) return;
			callback.OnNewVersionAvailable(new NewAppVersion { Version = h["version"] as string, IsCriticalUpdate = h["critical"] is true, Url = h["url"] as string });
		}
	}
}
