using System;
using UnityEngine;

/// <summary>
/// A coin on a road cell. Collecting it raises CoinEvent with its value and world position.
/// </summary>
public class CoinController : MonoBehaviour
{
	public enum CoinValue { One, Two, Three }

	public static event Action<CoinValue, Vector3> CoinEvent;

	public CoinValue value;
	public float progress;
	public float lane;

	public void collect()
	{
		if (CoinEvent != null) CoinEvent(value, transform.position);
		Destroy(gameObject);
	}
}
