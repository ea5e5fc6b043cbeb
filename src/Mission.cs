using UnityEngine;

/// <summary>
/// One row of the mission page: the mission's title, its task, its reward and whether it is done.
/// </summary>
public class Mission : MonoBehaviour
{
	public UILabel uiLabel_Name;
	public UILabel uiLabel_Info;
	public UILabel uiLabel_Reward;
	public GameObject go_Done;

	private MissionsController.MissionList _mission = MissionsController.MissionList.NONE;

	// The page builds its rows once, so a row shown again refreshes its state.
	void OnEnable()
	{
		if (_mission != MissionsController.MissionList.NONE) init(_mission);
	}

	public void init(MissionsController.MissionList m)
	{
		_mission = m;
		uiLabel_Name.text = MissionsController.getMissionName(m);
		uiLabel_Info.text = MissionsController.getMissionInfo(m);
		MissionReward mr = GameCharSceneSetting.GetGameCharSceneSetting().getMissionReward(m);
		string reward = string.Empty;
		if (mr != null)
		{
			if (mr.hasCoins) reward = mr.coinQuantity + " coins";
			if (mr.hasGems) reward += (reward.Length > 0 ? ", " : "") + mr.gemQuantity + " gems";
		}
		uiLabel_Reward.text = reward;
		go_Done.SetActive(PlayerData.getMission(m));
	}
}
