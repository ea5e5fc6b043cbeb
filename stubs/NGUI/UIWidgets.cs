// Stand-in for NGUI's widgets and simple controls: they hold the values the game sets and reads back.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public Material material;

	// NGUI sizes the widget from its atlas; no atlas exists here, so the scale is kept.
	public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	public string text = "";
	public UIFont font;
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UISlicedSprite : UISprite { }

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIFont : MonoBehaviour { }

public class UISlider : MonoBehaviour
{
	float mValue = 1f;
	public float sliderValue { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UIButton : MonoBehaviour { }

public class UIDraggableCamera : MonoBehaviour { }

public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;
}
