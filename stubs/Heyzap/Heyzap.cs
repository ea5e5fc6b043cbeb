// Stand-in for the Heyzap ads SDK. Which ad units have ads comes from the JSON file named by the
// HEYZAP_CONFIG setting ({"incentivized": bool, "video": bool}); with no file nothing is available.
// Show plays an available ad through to the end, reporting its states to the display listener.
using System;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Heyzap
{
	public static class HeyzapAds
	{
		public const int FLAG_NO_OPTIONS = 0;
		internal static bool started;

		static HeyzapAds() { EngineHost.Resetting += () => started = false; }

		public static void Start(string publisherId, int options) { started = true; }

		internal static bool HasAds(string unit)
		{
			string path = Environment.GetEnvironmentVariable("HEYZAP_CONFIG");
			if (!started || string.IsNullOrEmpty(path) || !File.Exists(path)) return false;
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
			{
				JsonElement val;
				return doc.RootElement.TryGetProperty(unit, out val) && val.ValueKind == JsonValueKind.True;
			}
		}
	}

	// One ad unit: fetched ads wait until shown; showing uses the ad up.
	class HZAdUnit
	{
		readonly string unit;
		internal HZInterstitialAd.AdDisplayListener listener;
		internal bool loaded;

		internal HZAdUnit(string unit)
		{
			this.unit = unit;
			EngineHost.Resetting += () => { listener = null; loaded = false; };
		}

		void Report(string state)
		{
			if (listener != null) listener(state, "default");
		}

		internal void Fetch()
		{
			loaded = HeyzapAds.HasAds(unit);
			Report(loaded ? "available" : "fetch_failed");
		}

		internal void Show()
		{
			if (!loaded) { Report("failed"); return; }
			loaded = false;
			Report("show");
			if (unit == "incentivized") Report("incentivized_result_complete");
			Report("hide");
		}
	}

	public class HZInterstitialAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);
		static readonly HZAdUnit ad = new HZAdUnit("interstitial");
		public static void SetDisplayListener(AdDisplayListener listener) { ad.listener = listener; }
	}

	public class HZIncentivizedAd
	{
		static readonly HZAdUnit ad = new HZAdUnit("incentivized");
		public static void SetDisplayListener(HZInterstitialAd.AdDisplayListener listener) { ad.listener = listener; }
		public static void Fetch() { ad.Fetch(); }
		public static bool IsAvailable() { return ad.loaded; }
		public static void Show() { ad.Show(); }
	}

	public class HZVideoAd
	{
		static readonly HZAdUnit ad = new HZAdUnit("video");
		public static void Fetch() { ad.Fetch(); }
		public static bool IsAvailable() { return ad.loaded; }
		public static void Show() { ad.Show(); }
	}
}
