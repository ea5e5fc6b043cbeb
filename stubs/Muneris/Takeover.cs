// Stand-in for the Muneris SDK's takeovers (full-screen ads and offers): availability from the
// "takeovers" list of the local configuration, and a takeover played to the listeners. Not the real SDK.
using System.Collections;
using System.Linq;

namespace Muneris.Takeover
{
	public interface ITakeoverCallback : IMunerisCallback
	{
		void OnTakeoverRequestStart(TakeoverEvent takeoverEvent);
		void OnTakeoverLoaded(TakeoverEvent takeoverEvent);
		void OnTakeoverDismiss(TakeoverEvent takeoverEvent);
		void OnTakeoveRequestEnd(TakeoverEvent takeoverEvent);
	}

	public class TakeoverException : MunerisException { }

	public class TakeoverEvent
	{
		public string Event { get; private set; }
		public TakeoverEvent(string eventName) { Event = eventName; }
		public override string ToString() { return "TakeoverEvent " + Event; }
	}

	public class TakeoverAvailability
	{
		public int? AvailableCount;
	}

	public static class Takeovers
	{
		public static bool ShowBuiltinUI { get; set; }

		// Null unless the configuration lists the event; the count is how often it is listed.
		public static TakeoverAvailability CheckAvailability(string eventName)
		{
			int n = (global::Muneris.Muneris.Config("takeovers") as ArrayList)?.Cast<object>().Count(o => o as string == eventName) ?? 0;
			return n > 0 ? new TakeoverAvailability { AvailableCount = n } : null;
		}

		// Shown and closed at once: request start, loaded, dismiss, request end.
		internal static void Play(string eventName)
		{
			TakeoverEvent e = new TakeoverEvent(eventName);
			global::Muneris.Muneris.Dispatch<ITakeoverCallback>(c => c.OnTakeoverRequestStart(e));
			global::Muneris.Muneris.Dispatch<ITakeoverCallback>(c => c.OnTakeoverLoaded(e));
			global::Muneris.Muneris.Dispatch<ITakeoverCallback>(c => c.OnTakeoverDismiss(e));
			global::Muneris.Muneris.Dispatch<ITakeoverCallback>(c => c.OnTakeoveRequestEnd(e));
		}
	}
}
