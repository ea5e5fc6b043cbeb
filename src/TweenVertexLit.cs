/**
	This script is for UI Texture with Vertex Lit Defuse material.
	Can be used to tween the lerp the color properties of the material.
**/
using UnityEngine;

/// <summary>
/// Tweens a UITexture material's colour, specular, emission and shininess between start and end
/// values. The material is taken from the UITexture in Awake, so that component must be on the same
/// GameObject.
/// </summary>
public class TweenVertexLit : UITweener 
{
	[HideInInspector]public Material material;
	public Color mainColorStart, specColorStart, emissiveColorStart;
	public float shininessStart;
	public Color mainColorEnd, specColorEnd, emissiveColorEnd;
	public float shininessEnd;
	
	void Awake()
	{
		material = GetComponent<UITexture>().material;
	}

	protected override void OnUpdate (float factor, bool isFinished) 
	{
		material.SetColor("_Color", Color.Lerp(mainColorStart, mainColorEnd, factor));
		material.SetColor("_SpecColor", Color.Lerp(specColorStart, specColorEnd, factor));
		material.SetColor("_Emission", Color.Lerp(emissiveColorStart, emissiveColorEnd, factor));
		// Shininess is clamped to 0.1 through 1 after lerping. Lerping from 0 to 2 at factor 0.75
		// gives 1.5, which is written as 1.
		material.SetFloat("_Shininess", Mathf.Clamp(Mathf.Lerp(shininessStart, shininessEnd, factor), 0.1f, 1f));
	}

	static public TweenVertexLit Begin(GameObject go, float duration, Color main, Color spec, Color emis, float shini)
	{
		// Start values are read from the material's current properties, so the tween runs from
		// whatever the material shows now. A duration of 0 or less jumps straight to the end
		// values and disables the component.
		TweenVertexLit comp = UITweener.Begin<TweenVertexLit>(go, duration);
		comp.mainColorStart = comp.material.GetColor("_Color");
		comp.specColorStart = comp.material.GetColor("_SpecColor");
		comp.emissiveColorStart = comp.material.GetColor("_Emission");
		comp.shininessStart = comp.material.GetFloat("_Shininess");
		comp.mainColorEnd = main;
		comp.specColorEnd = spec;
		comp.emissiveColorEnd = emis;
		comp.shininessEnd = shini;

		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
