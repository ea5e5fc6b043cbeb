using UnityEngine;

/// <summary>
/// On the main camera: follows the runner from behind at the height and distance of the run
/// camera mode (1 normal, 2 close, 3 top).
/// </summary>
public class CameraController : MonoBehaviour
{
	public int tempRunCamMode = 1;

	private float _height = 3f;
	private float _distance = 6f;

	public static string GetCameraModeName(int mode)
	{
		switch (mode)
		{
			case 2: return "Close";
			case 3: return "Top";
		}
		return "Normal";
	}

	public void switchCameraMode(int mode)
	{
		tempRunCamMode = mode;
		_height = mode == 2 ? 2f : mode == 3 ? 9f : 3f;
		_distance = mode == 2 ? 3.5f : mode == 3 ? 2f : 6f;
	}

	void LateUpdate()
	{
		GameController gc = GameController.GetInstance();
		if (gc == null || gc.playerController == null || gc.playerController.currentCell == null) return;
		PlayerController p = gc.playerController;
		Vector3 heading = RoadCell.directionVector(p.currentCell.headingAt(p.cellProgress));
		Vector3 goal = p.transform.position - heading * _distance + Vector3.up * _height;
		transform.position = Vector3.Lerp(transform.position, goal, Mathf.Clamp01(Time.deltaTime * 8f));
		transform.LookAt(p.transform.position + heading * 2f);
	}
}
