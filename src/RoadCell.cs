using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One tile of the road. Progress runs from 0 at the cell's position to 1 at its far end; a
/// corner runs half its length in the entry direction and half in its own direction.
/// </summary>
public class RoadCell : MonoBehaviour
{
	public enum cellType
	{
		I_Tile,
		I_Tile_Jump,
		I_Tile_Broken,
		I_Tile_Switch,
		I_Tile_Half_L,
		I_Tile_Half_R,
		I_Tile_Half_Front_L,
		I_Tile_Half_Front_R,
		I_Tile_Half_Rear_L,
		I_Tile_Half_Rear_R,
		I_Tile_Half_Wide_L,
		I_Tile_Half_Wide_R,
		I_Tile_Tunnel,
		I_Tile_TunnelInterior,
		L_Tile_Left,
		L_Tile_Right
	}

	public enum cellDirection { north, east, south, west }

	public const float cellLength = 10f;

	public cellType type;
	public cellDirection direction;
	public cellDirection fromDirection;
	public string cellMessage = string.Empty;
	public int index;
	public int tutorialIndex = -1;
	public CellCollider cellCollider;
	public List<CoinController> coins = new List<CoinController>();
	public List<PowerupsController> powerups = new List<PowerupsController>();

	public static Vector3 directionVector(cellDirection d)
	{
		switch (d)
		{
			case cellDirection.east: return Vector3.right;
			case cellDirection.south: return Vector3.back;
			case cellDirection.west: return Vector3.left;
		}
		return Vector3.forward;
	}

	public static cellDirection turn(cellDirection d, bool right)
	{
		return (cellDirection)(((int)d + (right ? 1 : 3)) % 4);
	}

	/// <summary>
	/// Offset from the cell's position at this progress, entering facing from and leaving facing to.
	/// </summary>
	public Vector3 getCellProgressPosition(float progress, cellDirection from, cellDirection to)
	{
		if (from == to) return directionVector(to) * (progress * cellLength);
		return directionVector(from) * (Mathf.Min(progress, .5f) * cellLength) + directionVector(to) * (Mathf.Max(progress - .5f, 0f) * cellLength);
	}

	public cellDirection headingAt(float progress)
	{
		return progress < .5f ? fromDirection : direction;
	}

	/// <summary>
	/// World position of a point on this cell: progress along it, lateral offset to the right.
	/// </summary>
	public Vector3 worldPosition(float progress, float lateral)
	{
		Vector3 right = directionVector(turn(headingAt(progress), true));
		return transform.position + getCellProgressPosition(progress, fromDirection, direction) + right * lateral;
	}

	public bool isCorner { get { return type == cellType.L_Tile_Left || type == cellType.L_Tile_Right; } }
}
