// Stand-in for the Unity engine: ParticleSystem, Material, Renderer, Collider, Camera, Texture and Sprite.
// Nothing is drawn or simulated; each keeps the values the scripts set and read back. The camera
// projects with a plain pinhole (or orthographic) model onto the Screen size.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		public bool enableEmission = true;
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public sealed class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
			new Sprite { name = texture != null ? texture.name : "" };
	}

	public sealed class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		public Texture mainTexture;
		public Material() { }
		Material(Material source)
		{
			name = source.name; mainTexture = source.mainTexture;
			colors = new Dictionary<string, Color>(source.colors); floats = new Dictionary<string, float>(source.floats);
		}
		public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out Color c) ? c : Color.white;
		public void SetColor(string propertyName, Color c) => colors[propertyName] = c;
		public float GetFloat(string propertyName) => floats.TryGetValue(propertyName, out float f) ? f : 0f;
		public void SetFloat(string propertyName, float f) => floats[propertyName] = f;
		internal override Object CloneAsset() => new Material(this);
	}

	/// <summary>
	/// This stub's Renderer keeps no materials or bounds, whereas Unity's Renderer has them.
	/// </summary>
	public class Renderer : Behaviour { }

	public sealed class SpriteRenderer : Renderer { }

	public class Collider : Behaviour { }
	public sealed class BoxCollider : Collider { }

	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

		// The first enabled camera tagged MainCamera on an active object.
		public static Camera main
		{
			get
			{
				foreach (Camera c in EngineHost.cameras)
					if (!c.destroyed && c.isActiveAndEnabled && c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}
		public static Camera mainCamera => main;

		float Aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
		Vector2 Extent(float depth)
		{
			float h = orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * Aspect, h);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 e = Extent(p.z);
			return new Vector3((p.x / e.x + 1f) * 0.5f * Screen.width, (p.y / e.y + 1f) * 0.5f * Screen.height, p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector2 e = Extent(position.z);
			Vector3 p = new Vector3((position.x / Screen.width * 2f - 1f) * e.x, (position.y / Screen.height * 2f - 1f) * e.y, position.z);
			return transform.position + transform.rotation * p;
		}
	}
}
