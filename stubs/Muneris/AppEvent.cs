// Stand-in for the Muneris SDK's app events (analytics): records each reported event and plays the
// takeover of an event that the local configuration makes available. Not the real SDK.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Muneris.Takeover;

namespace Muneris.AppEvent
{
	public interface IAppEventCallback : IMunerisCallback { }

	public static class AppEvents
	{
		public class ReportedEvent
		{
			public string Name;
		}

		// Every event that reached the SDK, in order.
		public static readonly List<ReportedEvent> Reported = new List<ReportedEvent>();

		static AppEvents() { EngineHost.Resetting += () => Reported.Clear(); }

		public static void Report(string eventName) { Report(eventName, null); }

		public static void Report(string eventName, Hashtable param)
		{
			Reported.Add(new ReportedEvent { Name = eventName });
			if (Takeovers.CheckAvailability(eventName) != null) Takeovers.Play(eventName);
		}
	}
}
