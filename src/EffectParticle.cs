/*
 * Turns emission on or off for every assigned particle system, skipping null entries.
 */
using UnityEngine;

public class EffectParticle : MonoBehaviour
{
    public ParticleSystem[] particleSystems;

    public void enable(bool b)
    {
        foreach (ParticleSystem ps in particleSystems)
		{
			if (ps != null)
            {
				ps.enableEmission = b;
            }
		}
    }
}
