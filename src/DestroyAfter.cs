using UnityEngine;

/// <summary>
/// Destroys its object lifeTime seconds after Start; the default 0 removes it at the end of that
/// frame.
/// </summary>
public class DestroyAfter : MonoBehaviour
{
	public float lifeTime = 0f;
	
	// Use this for initialization
	void Start ()
	{
		Destroy(gameObject, lifeTime);
	}
}
