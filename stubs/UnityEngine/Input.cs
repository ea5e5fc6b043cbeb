// Stand-in for the Unity engine: Input. The host queues keys, mouse buttons and touches for the next
// frame; during that frame GetKeyDown/GetMouseButtonDown/touches report them, then they are cleared.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Escape = 27, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public struct Touch
	{
		/// <summary>
		/// This has no setter and is never assigned, so every touch reports finger 0. Unity gives
		/// each finger on the screen its own id.
		/// </summary>
		public int fingerId { get; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly List<KeyCode> queuedKeys = new List<KeyCode>(), keys = new List<KeyCode>();
		static readonly List<int> queuedButtons = new List<int>(), buttons = new List<int>();
		static readonly List<Touch> queuedTouches = new List<Touch>();
		static Touch[] current = new Touch[0];

		public static void QueueKeyDown(KeyCode key) => queuedKeys.Add(key);
		public static void QueueMouseButtonDown(int button) => queuedButtons.Add(button);
		public static void QueueTouch(Touch touch) => queuedTouches.Add(touch);

		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
		public static bool GetMouseButtonDown(int button) => buttons.Contains(button);
		public static Touch[] touches => (Touch[])current.Clone();
		public static int touchCount => current.Length;

		internal static void BeginFrame()
		{
			keys.AddRange(queuedKeys); queuedKeys.Clear();
			buttons.AddRange(queuedButtons); queuedButtons.Clear();
			current = queuedTouches.ToArray(); queuedTouches.Clear();
		}
		internal static void EndFrame()
		{
			keys.Clear(); buttons.Clear();
			current = new Touch[0];
		}
		internal static void Clear()
		{
			EndFrame();
			queuedKeys.Clear(); queuedButtons.Clear(); queuedTouches.Clear();
		}
	}
}
