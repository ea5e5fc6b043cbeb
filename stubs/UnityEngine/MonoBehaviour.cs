// Stand-in for the Unity engine: MonoBehaviour (coroutines, Invoke), yield instructions and WWW (no
// network: only file:// urls load; any other url finishes at once with an error).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enabledState;

		public Coroutine StartCoroutine(IEnumerator routine) => StartRoutine(routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object r = EngineHost.Invoke(this, methodName, value, value != null, out bool found);
			if (!found || !(r is IEnumerator e))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartRoutine(e, methodName);
		}

		internal Coroutine StartRoutine(IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (destroyed || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = this, methodName = methodName };
			co.stack.Push(routine);
			EngineHost.coroutines.Add(co);
			co.Step();
			return co;
		}

		// Unity 4 stops only the coroutines that were started by this name.
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in EngineHost.coroutines)
				if (co.owner == (object)this && co.methodName == methodName) co.done = true;
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine co in EngineHost.coroutines)
				if (co.owner == (object)this) co.done = true;
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate) => AddInvoke(methodName, time, repeatRate);
		void AddInvoke(string methodName, float time, float rate) =>
			EngineHost.invokes.Add(new EngineHost.InvokeEntry { owner = this, name = methodName, due = EngineHost.now + time, rate = rate });
		public void CancelInvoke()
		{
			foreach (var e in EngineHost.invokes) if (e.owner == (object)this) e.cancelled = true;
		}
		public void CancelInvoke(string methodName)
		{
			foreach (var e in EngineHost.invokes) if (e.owner == (object)this && e.name == methodName) e.cancelled = true;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// Yielding this in this stub resumes the coroutine on the next frame, just like yield return
	/// null; in Unity it resumes after the next fixed physics step.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	// A running coroutine: a stack of iterators (a yielded IEnumerator runs nested) and what it waits for.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		object waiting;
		double resumeAt;
		int lastFrame = -1;

		internal bool Ready()
		{
			if (done || lastFrame == Time.frameCount) return false;
			if (waiting is Coroutine c) return c.done;
			if (waiting is WWW w) return w.isDone;
			return EngineHost.now >= resumeAt - 1e-5;
		}

		internal void Step()
		{
			lastFrame = Time.frameCount;
			waiting = null;
			resumeAt = 0;
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { done = true; EngineHost.LogException(e); return; }
				if (done) return;
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0) { done = true; return; }
					continue;
				}
				object cur = top.Current;
				if (cur is IEnumerator nested) { stack.Push(nested); continue; }
				if (cur is WaitForSeconds ws) resumeAt = EngineHost.now + ws.seconds;
				else if (cur is Coroutine || cur is WWW) waiting = cur;
				return;
			}
		}
	}

	public sealed class WWW : IDisposable
	{
		public string url { get; }
		/// <summary>
		/// In this stub the file is read inside the constructor, so isDone is true at once and a
		/// coroutine waiting on it resumes on its next step; Unity's WWW loads in the background
		/// and isDone stays false until the load finishes.
		/// </summary>
		public bool isDone => true;
		public string error { get; }
		public byte[] bytes { get; private set; }

		// Lets go of the downloaded data.
		public void Dispose() { bytes = null; }

		public WWW(string url)
		{
			this.url = url;
			try
			{
				if (url != null && url.StartsWith("file://")) bytes = File.ReadAllBytes(new Uri(url).LocalPath);
				else error = "no network: " + url;
			}
			catch (Exception e) { error = e.Message; }
		}

		// A PNG's size comes from its header; anything else is not an image.
		public Texture2D texture
		{
			get
			{
				if (bytes == null || bytes.Length < 24 || bytes[1] != 'P' || bytes[2] != 'N' || bytes[3] != 'G') return null;
				int w = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
				int h = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
				return new Texture2D(w, h) { name = Path.GetFileName(url) };
			}
		}
	}
}
