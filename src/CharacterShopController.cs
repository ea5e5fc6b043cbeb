using UnityEngine;

/// <summary>
/// The character store. It shows one character of GameController.characters at a time at
/// displayPoint; an unlocked one can be selected for the next run, a locked one is bought through
/// PurchaseController with the price GameCharSceneSetting gives it.
/// </summary>
public class CharacterShopController : MonoBehaviour
{
	public Transform displayPoint;
	public UILabel uiLabel_Name;
	public UILabel uiLabel_Price;
	public UISprite uis_Currency;
	public GameObject go_Selected;
	public GameObject go_Buy;
	/// <summary>
	/// Idle clips played on a poke; with none, the character's standby clip.
	/// </summary>
	public string[] idleAnimations;
	public bool inTutorial = false;

	private static CharacterShopController _instance;
	private int _index;
	private GameObject _shownObject;
	private PlayerController _shownPlayer;

	public static CharacterShopController GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
		GameController.OnGameStateChanged += onGameStateChanged;
		PurchaseController.OnFinishPurchaseChar += onFinishPurchaseChar;
	}

	void OnDestroy()
	{
		GameController.OnGameStateChanged -= onGameStateChanged;
		PurchaseController.OnFinishPurchaseChar -= onFinishPurchaseChar;
	}

	void onGameStateChanged(GameController.gameState oldState, GameController.gameState newState)
	{
		if (newState == GameController.gameState.characterStore)
		{
			// Coming back from the purchase pages keeps the character that was on show.
			if (oldState != GameController.gameState.IAP && oldState != GameController.gameState.notEnoughCoins
				&& oldState != GameController.gameState.notEnoughGems)
				_index = indexOf(PlayerData.currentCharacter);
			enableShop(true);
		}
		else if (oldState == GameController.gameState.characterStore)
		{
			enableShop(false);
		}
	}

	GameObject[] characters
	{
		get { return GameController.GetInstance().characters; }
	}

	int indexOf(string character)
	{
		for (int i = 0; i < characters.Length; i++)
		{
			if (characterName(i) == character) return i;
		}
		return 0;
	}

	string characterName(int i)
	{
		return characters[i].GetComponent<PlayerController>().playerCharacter;
	}

	public void enableShop(bool b)
	{
		if (_shownObject != null)
		{
			Destroy(_shownObject);
			_shownObject = null;
			_shownPlayer = null;
		}
		if (b) showCharacter();
	}

	public void switchToNextCharacter()
	{
		_index = (_index + 1) % characters.Length;
		enableShop(true);
	}

	public void switchToPreviousCharacter()
	{
		_index = (_index + characters.Length - 1) % characters.Length;
		enableShop(true);
	}

	/// <summary>
	/// Selects the character on show, or buys it when it is locked; PurchaseController reports the
	/// not-enough cases and a finished purchase selects it.
	/// </summary>
	public void switchToCharacterNow()
	{
		string character = characterName(_index);
		if (PlayerData.getCharacterUnlocked(character))
		{
			PlayerData.currentCharacter = character;
			FlurryController.LogEvent("Character Selected", "Character", character);
			updateLabels();
		}
		else
		{
			PurchaseController.GetInstance().purchaseCharacter(character);
		}
	}

	void onFinishPurchaseChar(string character)
	{
		if (_shownObject == null || characterName(_index) != character) return;
		PlayerData.currentCharacter = character;
		updateLabels();
	}

	public void playCharacterRandomIdle()
	{
		if (_shownPlayer == null) return;
		if (idleAnimations == null || idleAnimations.Length == 0)
			_shownPlayer.playAnimation(_shownPlayer.clipStandby.name);
		else
			_shownPlayer.playAnimation(idleAnimations[Random.Range(0, idleAnimations.Length)]);
	}

	void showCharacter()
	{
		Transform point = displayPoint != null ? displayPoint : transform;
		_shownObject = (GameObject)Instantiate(characters[_index], point.position, point.rotation);
		_shownObject.transform.parent = point;
		_shownPlayer = _shownObject.GetComponent<PlayerController>();
		_shownPlayer.gameController = GameController.GetInstance();
		// A display model only: it must not run or answer input.
		_shownPlayer.enabled = false;
		_shownPlayer.playAnimation(_shownPlayer.clipStandby.name);
		updateLabels();
	}

	void updateLabels()
	{
		string character = characterName(_index);
		bool unlocked = PlayerData.getCharacterUnlocked(character);
		CurrencyType currency = GameCharSceneSetting.GetGameCharSceneSetting().getBuyCharCurrencyType(character);
		uiLabel_Name.text = Localization.instance.Get(character);
		if (unlocked)
			uiLabel_Price.text = string.Empty;
		else if (currency == CurrencyType.IAP)
			uiLabel_Price.text = PurchaseController.GetInstance().getRequiredIAPForPurchase(character);
		else
			uiLabel_Price.text = PurchaseController.GetInstance().getRequiredPriceForPurchase(character).ToString();
		uis_Currency.enabled = !unlocked && currency != CurrencyType.IAP;
		uis_Currency.spriteName = currency == CurrencyType.Gem ? MenuController.GetInstance().gemSpriteName : MenuController.GetInstance().coinSpriteName;
		go_Selected.SetActive(character == PlayerData.currentCharacter);
		go_Buy.SetActive(!unlocked);
	}
}
