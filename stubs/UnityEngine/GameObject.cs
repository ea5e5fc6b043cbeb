// Stand-in for the Unity engine: GameObject (name, tag, active flags, components, Find, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			AddComponentRaw(typeof(Transform));
			EngineHost.objects.Add(this);
		}

		public GameObject gameObject => this;
		public Transform transform => (Transform)components[0];

		public bool activeSelf => activeSelfFlag;
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (!t.gameObject.activeSelfFlag) return false;
				return !destroyed;
			}
		}
		[Obsolete("Unity 4: use activeSelf/activeInHierarchy/SetActive")]
		public bool active { get => activeInHierarchy; set => SetActive(value); }

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value || destroyed) return;
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			EngineHost.ActiveChanged(this, was);
		}

		// Unity 4: sets the flag on the object and on every descendant.
		public void SetActiveRecursively(bool state)
		{
			foreach (Transform child in transform.children.ToArray()) child.gameObject.SetActiveRecursively(state);
			SetActive(state);
		}

		internal Component AddComponentRaw(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			EngineHost.Register(c);
			return c;
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return transform;
			// Only the first type named by each RequireComponent is added here. Unity also adds
			// the second and third types the attribute can name.
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			Component c = AddComponentRaw(type);
			if (activeInHierarchy) EngineHost.ComponentActivated(c);
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		public Component[] GetComponents(Type type)
		{
			var list = new List<Component>();
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}
		public T[] GetComponents<T>() => Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c);

		public Component GetComponentInChildren(Type type)
		{
			if (!activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in transform.children)
			{
				c = child.gameObject.GetComponentInChildren(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T));

		public T[] GetComponentsInChildren<T>()
		{
			var list = new List<Component>();
			Collect(typeof(T), list);
			return Array.ConvertAll(list.ToArray(), c => (T)(object)c);
		}
		void Collect(Type type, List<Component> list)
		{
			if (!activeInHierarchy) return;
			list.AddRange(GetComponents(type));
			foreach (Transform child in transform.children) child.gameObject.Collect(type, list);
		}

		public AudioSource audio => GetComponent<AudioSource>();
		public Animation animation => GetComponent<Animation>();
		public Collider collider => GetComponent<Collider>();

		// Calls the named method on every script of an active object (disabled scripts too, as Unity does).
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy) return;
			bool found = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && EngineHost.Call(mb, methodName, value, value != null))
					found = true;
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>
		/// Names are compared whole, so a name containing '/' is matched literally. Unity's Find
		/// reads such a name as a path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineHost.objects)
				if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}
}
