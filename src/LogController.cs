/*
 * Sends a message to Unity's console through Debug.Log, unchanged.
 */
using UnityEngine;

public static class LogController
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}
}
