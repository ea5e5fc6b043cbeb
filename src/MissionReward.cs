/// <summary>
/// What a mission grants when accomplished: coins, gems or both.
/// </summary>
[System.Serializable]
public class MissionReward
{
	public MissionsController.MissionList mission;
	public bool hasCoins;
	public int coinQuantity;
	public bool hasGems;
	public int gemQuantity;
}
