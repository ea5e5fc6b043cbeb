// Stand-in for the Unity engine's UI module (UnityEngine.UI): an Image keeps the sprite it shows.
namespace UnityEngine.UI
{
	public class Image : MonoBehaviour
	{
		public Sprite sprite;
	}
}
