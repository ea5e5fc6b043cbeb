/*
 * On Awake, sets the label to "v" plus the app config version when a config exists.
 */
using UnityEngine;

public class VersionNum : MonoBehaviour
{
	public UILabel uiLabel_VersionNum;
	
	void Awake()
	{
		if(AppConfigController.GetCurrentAppConfig()!=null){
			uiLabel_VersionNum.text="v"+AppConfigController.GetCurrentAppConfig().version;
		}
	}
}
