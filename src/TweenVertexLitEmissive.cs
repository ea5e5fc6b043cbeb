/*
 * Tweens the _Emission color of a UITexture material from its current value to a target color
 * through NGUI's UITweener.
 */
using UnityEngine;







[AddComponentMenu("NGUI/Internal/Tween VertexLit Emissive")]
public class TweenVertexLitEmissive : UITweener
{
	[HideInInspector]
	public Material material; // Material on wich the color is referenced from

	public Color emissiveColorStart;
	public Color emissiveColorEnd;
	#region Transition
	void Awake()
	{
		material = GetComponent<UITexture>().material;
	}
	protected override void OnUpdate (float factor, bool isFinished)
	{
		material.SetColor("_Emission", Color.Lerp(emissiveColorStart, emissiveColorEnd, factor));
	}
	#endregion
	#region Init & Tween
	static public TweenVertexLitEmissive Begin (GameObject go, float duration, Color emis)
	{
		TweenVertexLitEmissive comp = UITweener.Begin<TweenVertexLitEmissive>(go, duration);
		// The start comes from the material cached in Awake, so Awake must have run before Begin
		// reads it.
		comp.emissiveColorStart = comp.material.GetColor("_Emission");
		comp.emissiveColorEnd = emis;

		// A zero or negative duration applies the end color at once and disables the tween.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
#endregion
}
