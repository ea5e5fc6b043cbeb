// Stand-in for the Muneris SDK (core): callback registry dispatched by interface, install id, cargo
// from the local configuration file, and the message types. Not the real SDK.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Muneris
{
	public interface IMunerisCallback { }
	public interface ITextMessageCallback : IMunerisCallback { }
	public interface IUntypedMessagecallback : IMunerisCallback { }

	public class MunerisException : Exception
	{
		public MunerisException(string message = null) : base(message) { }
	}

	public class Message
	{
		public string Text;
		public string GetText(string defaultText) { return string.IsNullOrEmpty(Text) ? defaultText : Text; }
	}

	public class TextMessage : Message { }

	public class DeviceId
	{
		public string InstallId { get; private set; }
		public DeviceId(string installId) { InstallId = installId; }
	}

	public static class Muneris
	{
		static readonly List<IMunerisCallback> callbacks = new List<IMunerisCallback>();

		static Muneris() { EngineHost.Resetting += () => callbacks.Clear(); }

		public static void AddCallback(IMunerisCallback callback) { AddCallback(callback, new string[0]); }

		// The filter is accepted as the SDK takes it; every callback gets what its interfaces cover.
		public static void AddCallback(IMunerisCallback callback, string[] filter)
		{
			if (callback == null || callbacks.Contains(callback)) return;
			callbacks.Add(callback);
			if (callback is global::Muneris.AppVersionCheck.IAppVersionCheckCallback v)
				global::Muneris.AppVersionCheck.AppVersionCheck.Report(v);
		}

		public static void RemoveCallback(IMunerisCallback callback) { callbacks.Remove(callback); }

		internal static void Dispatch<T>(Action<T> call)
		{
			foreach (T c in callbacks.OfType<T>().ToArray()) call(c);
		}

		public static DeviceId GetDeviceId()
		{
			string file = Environment.GetEnvironmentVariable("MUNERIS_INSTALL_ID_FILE");
			if (string.IsNullOrEmpty(file))
				file = (Environment.GetEnvironmentVariable("GAME_PREFS_FILE") is string p && p != "" ? p : "playerprefs.txt") + ".installid";
			string id = File.Exists(file) ? File.ReadAllText(file).Trim() : "";
			if (id == "")
			{
				id = Guid.NewGuid().ToString();
				File.WriteAllText(file, id);
			}
			return new DeviceId(id);
		}

		public static Hashtable GetCargo() { return Config("cargo") as Hashtable; }

		// A top-level entry of the JSON file named by MUNERIS_CONFIG, as plain values; null when absent.
		internal static object Config(string key) { return ReadJson("MUNERIS_CONFIG") is Hashtable h ? h[key] : null; }

		internal static object ReadJson(string envVar)
		{
			string file = Environment.GetEnvironmentVariable(envVar);
			if (string.IsNullOrEmpty(file) || !File.Exists(file)) return null;
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
				return Plain(doc.RootElement);
		}

		// JSON to Hashtable, ArrayList, string, bool, int/long/double, null.
		internal static object Plain(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Hashtable h = new Hashtable();
					foreach (JsonProperty p in e.EnumerateObject()) h[p.Name] = Plain(p.Value);
					return h;
				case JsonValueKind.Array: return new ArrayList(e.EnumerateArray().Select(Plain).ToArray());
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Number:
					if (e.TryGetInt32(out int i)) return i;
					if (e.TryGetInt64(out long l)) return l;
					return e.GetDouble();
				default: return null;
			}
		}
	}
}
