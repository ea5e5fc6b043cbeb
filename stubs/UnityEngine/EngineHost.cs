// Stand-in for the Unity engine: the player loop. EngineHost keeps the scene and runs the life cycle by
// method name (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplication*),
// coroutines, Invoke timers and delayed destroys on simulated time. Also Time, Application, Screen,
// SystemInfo and RenderSettings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static float FrameStep = 1f / 30f;
		public static event Action Resetting;
		// Exceptions thrown by scripts: logged and swallowed as the engine does, and kept here.
		public static readonly List<Exception> Exceptions = new List<Exception>();

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Component> tickers = new List<Component>();
		internal static readonly List<Camera> cameras = new List<Camera>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
		internal static double now;
		internal static int frame;

		internal sealed class InvokeEntry { public MonoBehaviour owner; public string name; public double due; public float rate; public bool cancelled; }

		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
			objects.Clear(); behaviours.Clear(); tickers.Clear(); cameras.Clear();
			coroutines.Clear(); invokes.Clear(); pendingDestroys.Clear(); Exceptions.Clear();
			now = 0; frame = 0;
			Input.Clear();
			Application.quitRequested = false;
			PlayerPrefs.Load();
			Random.Reseed();
			Resetting?.Invoke();
		}

		public static void Frame()
		{
			frame++;
			now += FrameStep;
			Input.BeginFrame();
			// Start for behaviours not yet started (also those added by a Start), then Update.
			for (int i = 0; i < behaviours.Count; i++)
			{
				MonoBehaviour mb = behaviours[i];
				if (mb.started || !mb.awoken || !mb.isActiveAndEnabled) continue;
				mb.started = true;
				if (Invoke(mb, "Start", null, false, out _) is IEnumerator e) mb.StartRoutine(e, null);
			}
			RunAll("Update");
			for (int i = 0; i < coroutines.Count; i++)
			{
				Coroutine co = coroutines[i];
				if (!co.done && (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)) co.done = true;
				if (co.Ready()) co.Step();
			}
			for (int i = 0; i < invokes.Count; i++)
			{
				InvokeEntry e = invokes[i];
				for (int n = 0; n < 1000 && !e.cancelled && e.due <= now + 1e-5; n++)
				{
					if (e.owner.destroyed) { e.cancelled = true; break; }
					if (e.rate <= 0f) e.cancelled = true; else e.due += e.rate;
					Invoke(e.owner, e.name, null, false, out bool found);
					if (!found) { e.cancelled = true; Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called."); }
				}
			}
			RunAll("LateUpdate");
			for (int i = 0; i < tickers.Count; i++)
				if (!tickers[i].destroyed && tickers[i].gameObject.activeInHierarchy) tickers[i].Tick(FrameStep);
			// Delayed destroys that are due, then drop what is gone from the lists.
			for (int i = 0; i < pendingDestroys.Count; i++)
			{
				var p = pendingDestroys[i];
				if (p.Value > now + 1e-5) continue;
				pendingDestroys.RemoveAt(i--);
				if (!p.Key.destroyed) DestroyNow(p.Key);
			}
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			tickers.RemoveAll(t => t.destroyed);
			cameras.RemoveAll(c => c.destroyed);
			coroutines.RemoveAll(c => c.done);
			invokes.RemoveAll(e => e.cancelled);
			Input.EndFrame();
		}

		public static void Run(float seconds)
		{
			double end = now + seconds;
			while (now < end - 1e-5) Frame();
		}

		public static void ApplicationPause(bool paused) => SendToAll("OnApplicationPause", paused);
		public static void ApplicationFocus(bool focus) => SendToAll("OnApplicationFocus", focus);
		public static void ApplicationQuit()
		{
			// Only OnApplicationQuit is sent, followed by one more frame. No OnDisable or
			// OnDestroy follows, whereas Unity disables and destroys every object after
			// OnApplicationQuit.
			SendToAll("OnApplicationQuit", null);
			// the quitting frame runs to its end, so what OnApplicationQuit started finishes
			Frame();
			PlayerPrefs.Save();
		}

		static void SendToAll(string method, object arg)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.isActiveAndEnabled) Invoke(mb, method, arg, arg != null, out _);
		}

		static void RunAll(string method)
		{
			for (int i = 0; i < behaviours.Count; i++)
			{
				MonoBehaviour mb = behaviours[i];
				if (mb.started && mb.isActiveAndEnabled) Invoke(mb, method, null, false, out _);
			}
		}

		internal static void Register(Component c)
		{
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			if (c is Camera cam) cameras.Add(cam);
			if (c.Ticks) tickers.Add(c);
		}

		// ---- activation ----

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			bool isActive = go.activeInHierarchy;
			if (!wasActive && isActive) Activate(go);
			else if (wasActive && !isActive) Deactivate(go);
		}

		internal static void Activate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!go.activeInHierarchy) return;
				if (!c.destroyed) ComponentActivated(c);
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
		}

		internal static void ComponentActivated(Component c)
		{
			if (!(c is MonoBehaviour mb)) { c.EngineActive(true); return; }
			if (!mb.awoken)
			{
				mb.awoken = true;
				Invoke(mb, "Awake", null, false, out _);
				if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			}
			if (mb.enabled && !mb.enabledState)
			{
				mb.enabledState = true;
				Invoke(mb, "OnEnable", null, false, out _);
			}
		}

		static void Deactivate(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) Deactivate(child.gameObject);
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed) continue;
				if (c is MonoBehaviour mb)
				{
					mb.StopAllCoroutines();
					Disable(mb);
				}
				else c.EngineActive(false);
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.enabledState) return;
			mb.enabledState = false;
			Invoke(mb, "OnDisable", null, false, out _);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			if (mb.enabled) ComponentActivated(mb);
			else Disable(mb);
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float delay) =>
			pendingDestroys.Add(new KeyValuePair<Object, double>(obj, now + Math.Max(0f, delay)));

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Deactivate(go);
				DestroyTree(go);
				go.transform.Attach(null);
			}
			else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
			else if (obj is Component c) DestroyComponent(c);
			else obj.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
			go.transform.destroyed = true;
			go.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb)
			{
				mb.StopAllCoroutines();
				mb.CancelInvoke();
				Disable(mb);
				if (mb.awoken) Invoke(mb, "OnDestroy", null, false, out _);
			}
			else c.EngineActive(false);
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		// ---- calling script methods by name ----

		// Methods of a script type by name, with no or one parameter, most derived first.
		sealed class Cand { public MethodInfo m; public Type p; }
		static readonly Dictionary<Type, Dictionary<string, Cand[]>> methodCache = new Dictionary<Type, Dictionary<string, Cand[]>>();

		static Cand[] Methods(Type type, string name)
		{
			if (!methodCache.TryGetValue(type, out var byName)) methodCache[type] = byName = new Dictionary<string, Cand[]>();
			if (byName.TryGetValue(name, out var ms)) return ms;
			var list = new List<Cand>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (m.Name == name && ps.Length <= 1 && !m.IsGenericMethodDefinition)
						list.Add(new Cand { m = m, p = ps.Length == 1 ? ps[0].ParameterType : null });
				}
			return byName[name] = list.ToArray();
		}

		// SendMessage: true when the method was found.
		internal static bool Call(MonoBehaviour mb, string name, object arg, bool hasArg)
		{
			object r = Invoke(mb, name, arg, hasArg, out bool found);
			if (r is IEnumerator e) mb.StartRoutine(e, null);
			return found;
		}

		// Calls a script method by name: the one-parameter form when an argument fits it, else the
		// parameterless form, else (no argument) the one-parameter form with a default value.
		internal static object Invoke(MonoBehaviour mb, string name, object arg, bool hasArg, out bool found)
		{
			Cand[] ms = Methods(mb.GetType(), name);
			found = false;
			if (ms.Length == 0) return null;
			MethodInfo pick = null;
			object[] args = null;
			foreach (Cand c in ms)
			{
				if (c.p != null && hasArg && TryConvert(arg, c.p, out object a)) { pick = c.m; args = new[] { a }; break; }
				if (c.p == null && pick == null) pick = c.m;
			}
			if (pick == null && !hasArg)
			{
				pick = ms[0].m;
				args = new[] { ms[0].p.IsValueType ? Activator.CreateInstance(ms[0].p) : null };
			}
			if (pick == null) return null;
			found = true;
			try { return pick.Invoke(mb, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException ?? e); return null; }
		}

		static bool TryConvert(object arg, Type t, out object result)
		{
			result = arg;
			if (arg == null) return !t.IsValueType;
			if (t.IsInstanceOfType(arg)) return true;
			try
			{
				if (arg is IConvertible && (t.IsPrimitive || t.IsEnum || t == typeof(string)))
				{
					result = t.IsEnum ? Enum.ToObject(t, Convert.ToInt64(arg)) : Convert.ChangeType(arg, t, System.Globalization.CultureInfo.InvariantCulture);
					return true;
				}
			}
			catch (Exception) { }
			return false;
		}

		internal static void LogException(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}
	}

	public static class Time
	{
		public static float time => (float)EngineHost.now;
		/// <summary>
		/// This is always FrameStep, a fixed step. In Unity it is the measured duration of the
		/// previous frame and varies from frame to frame.
		/// </summary>
		public static float deltaTime => EngineHost.FrameStep;
		public static int frameCount => EngineHost.frame;
	}

	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public static class Application
	{
		/// <summary>
		/// This is a settable field that starts as Android. Unity's property is read-only and
		/// reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static bool quitRequested;
		/// <summary>
		/// This only logs the address. Unity opens it with the system's handler, such as a browser.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
		/// <summary>
		/// This only logs and sets quitRequested, and no message is sent to scripts. A Unity player
		/// shuts down and runs the quit messages.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			quitRequested = true;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 480 by 800 whatever the host is. The dpi is 0, which Unity also
		/// reports when it cannot determine the screen density.
		/// </summary>
		public static int width = 480;
		public static int height = 800;
		public static float dpi = 0f;
	}

	public static class SystemInfo
	{
		// A stable id of this machine and user, as the device's identifier would be.
		public static string deviceUniqueIdentifier
		{
			get
			{
				using var sha = System.Security.Cryptography.SHA1.Create();
				byte[] h = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return BitConverter.ToString(h).Replace("-", "").ToLowerInvariant();
			}
		}
	}

	public static class RenderSettings
	{
		public static Color fogColor = new Color(0.5f, 0.5f, 0.5f);
	}
}
