/*
 * Builds a scrolling list with one button per mission the first time the page is enabled. Each
 * button is instantiated from a prefab, stacked downward under scrollPageTrans, initialised with
 * its mission and hooked to the shared draggable camera. initMissionPage can be called again to
 * destroy and rebuild the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionsViewController : MonoBehaviour 
{
	public List<GameObject> missionBtnList;
	public GameObject go_MissionBtn;

	public Transform scrollPageTrans;
	public UIDraggableCamera uiDragCam;
	public float btnDistance = 110f;

	private List<MissionsController.MissionList> _missionsList = new List<MissionsController.MissionList>();

	void OnEnable()
	{
		if(missionBtnList.Count > 0)
			return;

		initMissionPage();
	}
	public void initMissionPage()
	{
		reset();
		getMissionList();
		genMissionBtn();
	}

	void getMissionList()
	{
		_missionsList.Clear();
		for(int i=0;i<(int)MissionsController.MissionList.NONE;i++)
			_missionsList.Add((MissionsController.MissionList)i);
	}

	void genMissionBtn()
	{
		for(int i=0;i<_missionsList.Count;i++)
		{
			missionBtnList.Add(Instantiate(go_MissionBtn) as GameObject);
			missionBtnList[i].transform.parent = scrollPageTrans;
			missionBtnList[i].transform.localScale = Vector3.one;
			// Buttons are spaced btnDistance apart going down; with 110, the fourth button (i = 3)
			// sits at y = -330.
			missionBtnList[i].transform.localPosition = new Vector3(0,-(i * btnDistance),0);
			Mission mBtn = missionBtnList[i].GetComponent<Mission>();
			mBtn.init(_missionsList[i]);

			UIDragCamera uiDragCamBtn = missionBtnList[i].GetComponent<UIDragCamera>();
			uiDragCamBtn.draggableCamera = uiDragCam;
		}
	}

	void reset()
	{
		if(missionBtnList.Count <= 0)
			return;

		// Walks backward so RemoveAt never shifts an index the loop has yet to visit.
		for(int i = missionBtnList.Count - 1; i>=0; i--)
		{
			Destroy(missionBtnList[i]);
			missionBtnList.RemoveAt(i);
		}
	}
}
