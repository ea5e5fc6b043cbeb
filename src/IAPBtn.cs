/*
 * Turns a click into a store action: OnEnable looks up both clips by name and sets the volume,
 * OnClick plays the purchase sound if its clip was found, then purchaseItem logs the click and
 * either opens the offer wall for the free types or starts an in-app purchase.
 */
using UnityEngine;

public class IAPBtn : MonoBehaviour {

	public enum IAPType {
		Pack1,
		Pack2,
		Pack3,
		Pack4,
		Pack5,
		Free,
		FreeCoinsFromStore,
		FreeCoinsFromCharStore,
		FreeCoinsFromTitle,
		Package
	};

	public IAPType iapType;	// 구매 타입

	public string packageName = string.Empty;
	
	public string chingAudioName = "generic";
	public string activeAudioName = "mission";
	
	private AudioClip audioChing;	// 인앱 결재 사운드
	private AudioClip audioActivate;
	
	void OnEnable() {
		audioChing = AudioContainer.getAudioClip( chingAudioName );
		audioActivate = AudioContainer.getAudioClip( activeAudioName );
		gameObject.audio.volume = PlayerData.settingsSoundVolume;
	}

	void OnClick() {
		
		audio.clip = audioChing;
		if (audio.clip != null) {
			audio.Play();
		}
		
		purchaseItem();
	}
	
	void purchaseItem() {
		
		// The logged text holds the type, the package name only for Package, and the current game
		// state; other types leave an empty part, giving two spaces before "from".
		FlurryController.LogEvent( "@ " + iapType + " " + (iapType == IAPType.Package? packageName : string.Empty) + " from " + GameController.GetInstance().currentGameState );
		
		switch (iapType) {
		case IAPType.Free:
		case IAPType.FreeCoinsFromStore:
		case IAPType.FreeCoinsFromCharStore:
		case IAPType.FreeCoinsFromTitle:
			MunerisController.GetInstance ().ShowOffers ();
			break;
		default:
			PurchaseController.PurchaseInAppProduct( getPackageString() );
			break;
		}
		
		
	}

	/// <summary>
	/// Maps Pack1 to Pack5 to "1" to "5" and Package to packageName; the empty default only covers
	/// the free types, which purchaseItem never sends here.
	/// </summary>
	string getPackageString() {
		
		switch (iapType) {
		case IAPType.Pack1:
			return "1";
		case IAPType.Pack2:
			return "2";
		case IAPType.Pack3:
			return "3";
		case IAPType.Pack4:
			return "4";
		case IAPType.Pack5:
			return "5";
		case IAPType.Package:
			return packageName;
		default:
			return string.Empty;
		}
	}
	
}
