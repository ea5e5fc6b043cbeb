using UnityEngine;

public class InputBtn : MonoBehaviour {

	public InputController	inputController;
	
	public InputBtnType 	inputBtnType;
	
	void OnPress(bool b) {
		 pressed(b);	
	}

	void pressed( bool b) {
		
		// Only the press-down edge is forwarded; release is ignored.
		if ( b == false ) {
			return;
		}
	
		// Tell the input controller this button was pressed.
		inputController.pressedBtn(inputBtnType);
	}
}
