// Stand-in for the Unity engine: Object (alive/destroyed semantics, Instantiate, Destroy, Find*), the
// script attributes, Debug and Gizmos (no drawing: nothing is rendered).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
#pragma warning disable SYSLIB0050 // Unity serialisation follows [Serializable]/[NonSerialized]

namespace UnityEngine
{
	public class Object
	{
		string objName;
		internal bool destroyed;

		public string name
		{
			get => this is Component c ? (c.gameObject != null ? c.gameObject.name : objName) : objName;
			set { if (this is Component c && c.gameObject != null) c.gameObject.name = value; else objName = value; }
		}

		static bool Alive(Object o) => (object)o != null && !o.destroyed;
		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == null) return !Alive(b);
			if ((object)b == null) return !Alive(a);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object u ? this == u : (o == null && !Alive(this));
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().Name + ")";

		// A plain asset (material, clip, texture): a field-by-field copy.
		internal virtual Object CloneAsset() { var o = (Object)MemberwiseClone(); o.destroyed = false; return o; }

		public static Object Instantiate(Object original)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go) return Cloner.Clone(go, null);
			if (original is Component c)
			{
				var map = new Dictionary<Object, Object>();
				Cloner.Clone(c.gameObject, map);
				return map[c];
			}
			Object copy = original.CloneAsset();
			copy.objName = original.objName + "(Clone)";
			return copy;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if (original is GameObject go) return Cloner.Clone(go, null, position, rotation);
			if (original is Component c)
			{
				var map = new Dictionary<Object, Object>();
				Cloner.Clone(c.gameObject, map, position, rotation);
				return map[c];
			}
			return Instantiate(original);
		}

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (Alive(obj)) EngineHost.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj)
		{
			if (Alive(obj)) EngineHost.DestroyNow(obj);
		}

		// There is one scene and it is never unloaded, so every object already outlives a level load.
		public static void DontDestroyOnLoad(Object target) { }

		// Components (or GameObjects) of active objects, in creation order.
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in EngineHost.objects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}
	}

	// Instantiate of an object tree: Unity's serialisation copy. Public and [SerializeField] fields are
	// copied (arrays, lists and [Serializable] classes deeply); references to objects inside the tree
	// point into the clone; Awake/OnEnable run once the whole clone is built.
	static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly object Skip = new object();

		internal static GameObject Clone(GameObject src, Dictionary<Object, Object> map, Vector3? pos = null, Quaternion? rot = null)
		{
			map ??= new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = Build(src, null, map, pairs);
			root.name = src.name + "(Clone)";
			if (pos.HasValue) root.transform.localPosition = pos.Value;
			if (rot.HasValue) root.transform.localRotation = rot.Value;
			foreach (var p in pairs) CopyFields(p.Key, p.Value, map, 0);
			root.activeSelfFlag = src.activeSelf;
			if (root.activeInHierarchy) EngineHost.Activate(root);
			return root;
		}

		static GameObject Build(GameObject src, GameObject parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name);
			go.activeSelfFlag = parent != null && src.activeSelf;
			go.tag = src.tag;
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform, st = src.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			if (parent != null) t.Attach(parent.transform);
			foreach (Component c in src.components.ToArray())
			{
				if (c is Transform || c.destroyed) continue;
				Component nc = go.AddComponentRaw(c.GetType());
				map[c] = nc;
				pairs.Add(new KeyValuePair<Component, Component>(c, nc));
			}
			foreach (Transform child in st.children.ToArray()) Build(child.gameObject, go, map, pairs);
			return go;
		}

		static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var fs)) return fs;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !typeof(Delegate).IsAssignableFrom(f.FieldType)
						&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
						list.Add(f);
			return fieldCache[type] = list.ToArray();
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
			{
				object v = Copy(f.GetValue(src), map, depth);
				if (v != Skip) f.SetValue(dst, v);
			}
		}

		static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			// In this stub, a null array, list or [Serializable] class field stays null in the
			// copy; Unity's serialisation copy gives such fields an empty array or list, or a new
			// default instance.
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out Object c) ? c : o;
			if (depth > 7) return Skip;
			if (v is Array a)
			{
				Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { object e = Copy(a.GetValue(i), map, depth + 1); if (e != Skip) na.SetValue(e, i); }
				return na;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) { object c2 = Copy(e, map, depth + 1); nl.Add(c2 == Skip ? null : c2); }
				return nl;
			}
			if ((t.Attributes & TypeAttributes.Serializable) != 0 && !(v is IEnumerable))
			{
				object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, n, map, depth + 1);
				return n;
			}
			return Skip;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	/// <summary>
	/// Both attributes in this stub drop the menu name passed to them, whereas Unity's ContextMenu
	/// and AddComponentMenu keep the name they are given.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	// Messages go to standard error; the host and the tests read only standard output.
	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
		public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
		public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
	}

	// Scene-view drawing of the editor; there is no editor or rendering here, so nothing is drawn.
	public static class Gizmos
	{
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}
}
