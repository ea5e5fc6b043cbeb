using System;
using UnityEngine;

/// <summary>
/// A power-up on a road cell. Collecting it raises PowerupEvent with its type, world position
/// and value (the stamina it gives).
/// </summary>
public class PowerupsController : MonoBehaviour
{
	public enum PowerupType { Boost, Magnet, Invisible, ShortInvisible, MegaCoin, CoinValue, Stamina }

	public static event Action<PowerupType, Vector3, float> PowerupEvent;

	public PowerupType type;
	public float value;
	public float progress;
	public float lane;

	public void collect()
	{
		if (PowerupEvent != null) PowerupEvent(type, transform.position, value);
		Destroy(gameObject);
	}
}
