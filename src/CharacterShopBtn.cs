/*
 * A shop button whose configured type decides its click action: it plays its activation sound,
 * then logs an event and asks the character shop singleton to close the shop, step to the next or
 * previous character, or act on the one shown.
 */
using UnityEngine;
public class CharacterShopBtn : MonoBehaviour {
	
	public enum CharacterShopBtnType
	{
		Back,
		Next,
		Previous,
		thisChar
	}
	
	public CharacterShopBtnType characterShopBtnType;
	
	public string activateAudioName = "generic";
	AudioClip audioActivate;
	
	void OnEnable()
	{
		// The clip and volume are set again on each enable, so a volume change only takes effect
		// the next time the button is shown.
		audioActivate = AudioContainer.getAudioClip(activateAudioName);
		
		gameObject.audio.volume = PlayerData.settingsSoundVolume;
		gameObject.audio.clip = audioActivate;
	}
	
	void OnClick()
	{
		if(audio.clip != null)
			audio.Play();
		
		switch(characterShopBtnType)
		{
			
		case CharacterShopBtnType.Back:
			
			FlurryController.LogEvent("@ Char Store Back Page Btn");
			CharacterShopController.GetInstance().enableShop(false);
			
			break;
			
		case CharacterShopBtnType.Next:
			FlurryController.LogEvent("@ Char Store Next Page Btn");
			CharacterShopController.GetInstance().switchToNextCharacter();
			break;
			
		case CharacterShopBtnType.Previous:
			FlurryController.LogEvent("@ Char Store Previous Page Btn");
			CharacterShopController.GetInstance().switchToPreviousCharacter();
			break;
			
		case CharacterShopBtnType.thisChar:
			CharacterShopController.GetInstance().switchToCharacterNow();
			break;
		}
	}
}
