using System;
using UnityEngine;

/// <summary>
/// A dialog option button. A click raises OnDialogClicked with the option's text as shown.
/// </summary>
public class DialogController : MonoBehaviour
{
	public static event Action<string> OnDialogClicked;

	public UILabel uiLabel_Option;

	void OnClick()
	{
		if (OnDialogClicked != null)
			OnDialogClicked(uiLabel_Option.text);
	}
}
