using UnityEngine;

/// <summary>
/// The widgets of a yes/cancel dialog, filled by MenuController.showYesCancelDialog.
/// </summary>
public class UIYesCancel : MonoBehaviour
{
	public UIButtonTween yesButton;
	public UIButtonTween cancelButton;
	public UILabel uiLabel_YesCancel_desc;
	public UILabel uiLabel_Yes;
	public UILabel uiLabel_No;
}
