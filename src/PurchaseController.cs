using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Muneris.VirtualStore;
using Muneris;
using System;


#if UNITY_IOS
using System.Runtime.InteropServices;
#endif

public class PurchaseController : MonoBehaviour, IMunerisCallback, IProductMessageCallback, IPurchaseStatusCallback
{
    public static event System.Action OnPurchaseLoading;
    public static event System.Action OnPurchaseFinished; //finish purchaseInApp and send to backend for verification
    public static event System.Action OnPurchaseFailed;
    public static event System.Action OnPurchaseCancelled;
    public static event System.Action<int, string> OnMoneyReceived; //when money is received either from IAP/ Win event/ sell char; previously OnReceiveCoins
    public static event System.Action<int, string> OnGemReceived; //when gem is received by the player

    public static event System.Action OnPurchasedCharNotEnoughCoins;    //when buying character after merging, coin not enough
    public static event System.Action OnReadyPurchaseChar;              //when buying character after merging

    public static event System.Action OnPurchasedCharNotEnoughGems;     //when buying character after merging, gems not enough

    public static event System.Action OnPurchaseStoreNotEnoughCoins;    //when purchasing util, powerup or upgrade directly from CharSelectMenu or Result, coin not enough
    public static event System.Action OnPurchasePowerUpNotEnoughCoins;  //when purchasing powerup by dragging, coin not enough
    public static event System.Action OnPurchaseUpgradeNotEnoughCoins;  //when purchasing piece by dragging, coin not enough
    public static event System.Action OnPurchaseStoreNotEnoughGems;     //when purchasing util, powerup or upgrade directly from CharSelectMenu or Result, gems not enough
    public static event System.Action OnPurchasePowerUpNotEnoughGems;   //when purchasing powerup by dragging, gems not enough
    public static event System.Action OnPurchaseUpgradeNotEnoughGems;   //when purchasing piece by dragging, gems not enough

    public static event System.Action<StoreUtil.UtilityType> OnUtilUpgraded;
    public static event System.Action<PowerupsController.PowerupType> OnPowerupUpgraded;
    public static event System.Action<UpgradeBtnController.UtilityType> OnCharUpgraded;

    public static System.Action<string> OnFinishPurchaseChar;  
 
    private static PurchaseController _Instance;

    public int[] purchaseAmount;
    public int drawCost = 500; //buy luckydraw for X cost


    #region initialize
    void Awake()
    {
        if (FindObjectsOfType(typeof(PurchaseController)).Length > 1)
        {
            Debug.LogWarning("More than 1 PurchaseController?");
            DestroyImmediate(gameObject);
            return;
        }

        _Instance = this;
        DontDestroyOnLoad(gameObject);

        addListeners();
    }

    void OnDestroy()
    {
        removeListeners();
    }

    void addListeners()
    {
        GameController.OnGameInit += onGameInit;
    }

    void removeListeners()
    {
        GameController.OnGameInit -= onGameInit;
    }

    void onGameInit()
    {
        Muneris.Muneris.AddCallback(this, new string[0]);      //For IMunerisCallback

        if (MunerisController.GetInstance().enabled)
        {
        }
    }

    #endregion

    public static PurchaseController GetInstance()
    {
        return _Instance;
    }
    
    #region IAP

    public int getPackage(int packNum)
    {
        return purchaseAmount[packNum];
    }

    public static void PurchaseInAppProduct(string productIndex)
    {
        if (OnPurchaseLoading != null)
            OnPurchaseLoading();

        MunerisController.GetInstance().RequestPurchase(productIndex);
        FlurryController.LogEvent(GetPurchaseFlurryEventSuffix(productIndex) + "\" selected");
    }

    #endregion

    #region Muneris Callbacks
    public void OnProductMessageReceive(ProductMessage productMessage)
    {
        interpretIAPSucceed(productMessage);
        LogController.Log("OnProductMessageReceive: " + productMessage.ToString());
    }

    public void OnProductPackagePurchase(ProductPackage productPackage, VirtualStoreException exception)
    {
        if (exception == null)
        {
            if (OnPurchaseFinished != null)
                OnPurchaseFinished();

            LogController.Log("OnProductPurchaseComplete: " + productPackage.ToString());
            FlurryController.LogEvent("@ Purchase success, Package " + productPackage.PackageId + " from " + GameController.GetInstance().currentGameState);
        }
        else
        {
            if (exception as VirtualStorePurchaseCancelledException != null)
            {
                if (OnPurchaseCancelled != null)
                    OnPurchaseCancelled();

                LogController.Log("OnProductPurchaseCancel: " + productPackage.ToString());
            }
            else
            {
                if (OnPurchaseFailed != null)
                    OnPurchaseFailed();

                interpretIAPFailed(productPackage);

                LogController.Log(exception.ToString());
                LogController.Log("OnProductPurchaseFail: " + productPackage.ToString());

                Localization localization = Localization.instance;
            }
        }
    }

    public void OnProductPackageDefer(ProductPackage productPackage, VirtualStoreException exception)
    {
        if (OnPurchaseCancelled != null)
            OnPurchaseCancelled();

        LogController.Log("OnProductPackageDefer: " + productPackage.ToString());
    }

    public void OnProductPackageRestore(List<ProductPackage> productPackages, VirtualStoreException exception)
    {
        if (exception == null)
        {
            foreach (ProductPackage productPackageItem in productPackages)
            {
                LogController.Log(productPackageItem.ToString());

                foreach (ProductPackageBundle productPackageBundlesItem in productPackageItem.ProductPackageBundles)
                {
                    interpretIAPSucceed(productPackageBundlesItem.Product.ProductId, productPackageBundlesItem.Quantity);
                }
            }

            LogController.Log("OnProductRestoreComplete: ");
        }
        else
        {
            LogController.Log("OnProductRestoreFail: " + exception);
        }
    }

    //iOS Obsolete
    public void OnProductPurchaseComplete(ProductPackage productPackage)
    {
        if (OnPurchaseFinished != null)
            OnPurchaseFinished();

        LogController.Log("OnProductPurchaseComplete: " + productPackage.ToString());
        FlurryController.LogEvent("@ Purchase success, Package " + productPackage.PackageId + " from " + GameController.GetInstance().currentGameState);
    }

    //iOS, Deprecated
    public void OnProductPurchaseFail(ProductPackage productPackage, VirtualStoreException e)
    {
        if (OnPurchaseFailed != null)
            OnPurchaseFailed();

        interpretIAPFailed(productPackage);

        LogController.Log(e.ToString());
        LogController.Log("OnProductPurchaseFail: " + productPackage.ToString());

        Localization localization = Localization.instance;
    }

    public void OnProductPurchaseCancel(ProductPackage productPackage)
    {
        if (OnPurchaseCancelled != null)
            OnPurchaseCancelled();

        LogController.Log("OnProductPurchaseCancel: " + productPackage.ToString());
    }

    public void OnProductRestoreComplete(System.Collections.ArrayList productPackages)
    {
        foreach (ProductPackage productPackageItem in productPackages)
        {
            LogController.Log(productPackageItem.ToString());

            foreach (ProductPackageBundle productPackageBundlesItem in productPackageItem.ProductPackageBundles)
            {
                interpretIAPSucceed(productPackageBundlesItem.Product.ProductId, productPackageBundlesItem.Quantity);
            }
        }

        LogController.Log("OnProductRestoreComplete: ");
    }

    public void OnProductRestoreFail(VirtualStoreException e)
    {
        LogController.Log("OnProductRestoreFail: " + e);
    }


    void interpretIAPSucceed(string productId, int? quantity, string msg = null)
    {
        //Reward (for productid match case)
        if (productId == "coins" || productId == "Coins" || productId == "Money" || productId == "Gem" || productId == "GamePoint")
        {
            int amt = quantity.Value;

            if (productId == "coins" || productId == "Coins" || productId == "Money")
            {
                if (OnMoneyReceived != null)
                { OnMoneyReceived(amt, msg); }

            }
            else if (productId == "Gem" || productId == "GamePoint")
            {
                if (OnGemReceived != null)
                { OnGemReceived(amt, msg); }
            }
        }
        else
        {
            string character = GameCharSceneSetting.GetGameCharSceneSetting().productIdToChar(productId);

            if (character == null)
            {
                LogController.Log("unknown productID");
                return;
            }
            else
            {
                LogController.Log("finish purchase character: " + character);
                PlayerData.setCharacterUnlocked(character, true);

                if (OnFinishPurchaseChar != null)
                    OnFinishPurchaseChar(character);
            }
        }
    }

    void interpretIAPSucceed(ProductMessage p)
    {
        foreach (ProductPackageBundle ppb in p.ProductPackageBundles)
        {
            interpretIAPSucceed(ppb.Product.ProductId, ppb.Quantity, p.GetText(string.Empty));
        }
    }

    void interpretIAPSucceed(ProductPackage p)
    {
        foreach (ProductPackageBundle ppb in p.ProductPackageBundles)
        {
            interpretIAPSucceed(ppb.Product.ProductId, ppb.Quantity);
        }
    }

    void interpretIAPFailed(ProductPackage p)
    {
        if (MenuController.GetInstance() != null)
        {
            Localization localization = Localization.instance;
            MenuController.ShowPopUP(localization.Get("Purchase Failed"));
        }

        FlurryController.LogEvent(GetPurchaseFlurryEventSuffix(p.PackageId) + "\" failed");

        Debug.Log("Purchase Failed: " + p.PackageId);
    }


    public static string GetPurchaseFlurryEventSuffix(string productIndex)
    {
        string temp = string.Empty;
        if (Application.platform == RuntimePlatform.Android)
        {
            if (AppConfigController.GetCurrentAppConfig().platform == Platform.AMAZON_ROCKMANIAC)
                temp = "amazoniap: package \"";
            else
                temp = "googleiap: package \"";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            temp = "itunesiap: package \"";
        else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
            temp = "editoriap: package \"";
        else
            temp = "iap: package \"";

        return temp + AppConfigController.GetCurrentAppConfig().productSKUPrefix + productIndex;
    } 
    #endregion

	public void purchaseCharacter(string character)
	{
        if (GameCharSceneSetting.GetGameCharSceneSetting().getBuyCharCurrencyType(character) == CurrencyType.Coin)
        {
            int coins = PlayerData.currency;
            int priceCoin = getRequiredPriceForPurchase(character);
            if (priceCoin > coins)
            {
                Debug.Log("Not enough money");

                if (OnPurchasedCharNotEnoughCoins != null)
                { OnPurchasedCharNotEnoughCoins(); }

                FlurryController.LogEvent("Not Enough Coins", "From Character Store Buy Char", character.ToString());
                return;
            }

            PlayerData.currency -= priceCoin;
            PlayerData.setCharacterUnlocked(character, true);

            if (OnFinishPurchaseChar != null)
                OnFinishPurchaseChar(character);
        }
        else if (GameCharSceneSetting.GetGameCharSceneSetting().getBuyCharCurrencyType(character) == CurrencyType.IAP)
        {
            string productIndex = GameCharSceneSetting.GetGameCharSceneSetting().getPurchaseCharIAPIndex(character);
            if (!string.IsNullOrEmpty(productIndex))
            {
                if (OnReadyPurchaseChar != null)
                { OnReadyPurchaseChar(); }

                string package = GameCharSceneSetting.GetGameCharSceneSetting().charToPackageId(character);
                if (!string.IsNullOrEmpty(package))
                {
                    PurchaseInAppProduct(package);
                }
            }
        }
        else if (GameCharSceneSetting.GetGameCharSceneSetting().getBuyCharCurrencyType(character) == CurrencyType.Gem)
        {
            int gems = PlayerData.gems;
            int priceGem = getRequiredPriceForPurchase(character);
            if (priceGem > gems)
            {
                Debug.Log("Not enough gems");

                if (OnPurchasedCharNotEnoughGems != null)
                { OnPurchasedCharNotEnoughGems(); }

                FlurryController.LogEvent("Not Enough Gems", "From Character Store Buy Char", character.ToString());
                return;
            }
                PlayerData.gems -= priceGem;
                PlayerData.setCharacterUnlocked(character, true);

                if (OnFinishPurchaseChar != null)
                    OnFinishPurchaseChar(character);
            
        }
	}

    public int getRequiredPriceForPurchase(string character)
    {
        if (PlayerData.getCharacterUnlocked(character))
            return 0;
        else
            return GameCharSceneSetting.GetGameCharSceneSetting().getCharPricing(character);
    }

    public string getRequiredIAPForPurchase(string character)
    {
        if (PlayerData.getCharacterUnlocked(character))
            return null;     
        else
            return GameCharSceneSetting.GetGameCharSceneSetting().getCharIAPPricing(character);
    }




    #region New Purchases

    public bool tryBuyWinPrize()
    {
        if (drawCost > PlayerData.currency)
        {
            if (OnPurchaseStoreNotEnoughCoins != null)
                OnPurchaseStoreNotEnoughCoins();

            return false;
        }

        PlayerData.currency -= drawCost;

        return true;
    }

    public void tryBuyUtil(UtilMapping map)
    {
        if (map.cost > ((map.currency == CurrencyType.Coin) ? PlayerData.currency : PlayerData.gems))
        {
            switch (map.currency)
            {
                case CurrencyType.Coin: if (OnPurchaseStoreNotEnoughCoins != null) OnPurchaseStoreNotEnoughCoins(); FlurryController.LogEvent("Not Enough Coins", "From Store Utility", map.type.ToString()); break;
                case CurrencyType.Gem: if (OnPurchaseStoreNotEnoughGems != null) OnPurchaseStoreNotEnoughGems(); FlurryController.LogEvent("Not Enough Gems", "From Store Utility", map.type.ToString()); break;
            }
            return;
        }
        else
        {
            if (map.currency == CurrencyType.Coin)
            { PlayerData.currency -= map.cost; }
            else if (map.currency == CurrencyType.Gem)
            { PlayerData.gems -= map.cost; }

            switch (map.type)
            {
                case StoreUtil.UtilityType.Ahead1000:   PlayerData.utilsAhead1000++; break;
                case StoreUtil.UtilityType.Ahead2500:   PlayerData.utilsAhead2500++; break;
                case StoreUtil.UtilityType.Resurrect:   PlayerData.utilsResurrect++; break;
            }

            FlurryController.LogEvent("Utility Upgrade", "Type", map.type.ToString());
            if (OnUtilUpgraded != null)
                OnUtilUpgraded(map.type);
        }
    }

    public void tryBuyPowerup(PowerupMapping map)
    {
        int dataPowerupLvl = 0;
        switch (map.type)
        {
            case PowerupsController.PowerupType.Boost: dataPowerupLvl = PlayerData.powerupBoost; break;
            case PowerupsController.PowerupType.CoinValue: dataPowerupLvl = PlayerData.powerupCoinValues; break;
            case PowerupsController.PowerupType.Invisible: dataPowerupLvl = PlayerData.powerupInvisibility; break;
            case PowerupsController.PowerupType.Magnet: dataPowerupLvl = PlayerData.powerupMagnet; break;
            case PowerupsController.PowerupType.MegaCoin: dataPowerupLvl = PlayerData.powerupMegaCoin; break;
            default: 
                Debug.LogError("unsupported powerup type");
                return;
        }

        if (dataPowerupLvl >= map.level)
        { Debug.LogError("currentPowerupLvl >= map.level"); return; }

        if (map.cost > ((map.currency == CurrencyType.Coin) ? PlayerData.currency : PlayerData.gems))
        {
            if (map.currency == CurrencyType.Gem)
            { if (OnPurchasePowerUpNotEnoughGems != null) OnPurchasePowerUpNotEnoughGems(); }
            else if (OnPurchasePowerUpNotEnoughCoins != null)
                OnPurchasePowerUpNotEnoughCoins();
            return;
        }
        else
        {
            if (map.currency == CurrencyType.Coin)
            { PlayerData.currency -= map.cost; }
            else if (map.currency == CurrencyType.Gem)
            { PlayerData.gems -= map.cost; }

            switch (map.type)
            {
                case PowerupsController.PowerupType.Boost: PlayerData.powerupBoost++; break;
                case PowerupsController.PowerupType.CoinValue: PlayerData.powerupCoinValues++; break;
                case PowerupsController.PowerupType.Invisible: PlayerData.powerupInvisibility++; break;
                case PowerupsController.PowerupType.Magnet: PlayerData.powerupMagnet++; break;
                case PowerupsController.PowerupType.MegaCoin: PlayerData.powerupMegaCoin++; break;
            }

            FlurryController.LogEvent("Powerup Upgrade - " + map.type.ToString() + " (since v1.1.1)", "level", (map.level - 1).ToString());   
        if (OnPowerupUpgraded != null)
            OnPowerupUpgraded(map.type);
        }
    }

    /// <summary>
    /// return true if upgrade succeeds
    /// </summary>
    /// <param name="map"></param>
    /// <returns></returns>
    public bool tryBuyUpgrade(UpgradeMapping map)
    {
        int dataPowerupLvl = 0;
        bool purchaseSucceed = false;

        switch (map.type)
        {
            case UpgradeBtnController.UtilityType.Boots:    dataPowerupLvl = PlayerData.utilsBoots;     break;
            case UpgradeBtnController.UtilityType.Helmet:   dataPowerupLvl = PlayerData.utilsHelmet;    break;
            case UpgradeBtnController.UtilityType.Shield:   dataPowerupLvl = PlayerData.utilsShield;    break;
        }

        if (dataPowerupLvl >= map.level)
        { Debug.LogError("currentPowerupLvl >= map.level"); return false; }

        if (map.cost > ((map.currency == CurrencyType.Coin) ? PlayerData.currency : PlayerData.gems))
        {
            switch (map.currency)
            {
                case CurrencyType.Coin:
                    if (OnPurchaseUpgradeNotEnoughCoins != null)
                        OnPurchaseUpgradeNotEnoughCoins();
                    purchaseSucceed = false;
                    break;
                case CurrencyType.Gem:
                    if (OnPurchaseUpgradeNotEnoughGems != null)
                        OnPurchaseUpgradeNotEnoughGems();
                    FlurryController.LogEvent("Not Enough Gems", "From Character Store Upgrade " + PlayerData.currentCharacter, map.type.ToString() + "_" + (map.level - 1).ToString());
                    purchaseSucceed = false;
                    break;
            }
        }
        else
        {
            purchaseSucceed = true;

            if (map.currency == CurrencyType.Coin)
            { PlayerData.currency -= map.cost; }
            else if (map.currency == CurrencyType.Gem)
            { PlayerData.gems -= map.cost; }

            switch (map.type)
            {
                case UpgradeBtnController.UtilityType.Boots: PlayerData.utilsBoots++; break;
                case UpgradeBtnController.UtilityType.Helmet: PlayerData.utilsHelmet++; break;
                case UpgradeBtnController.UtilityType.Shield: PlayerData.utilsShield++; break;
            }

            FlurryController.LogEvent("Character Upgrade - " + map.type.ToString() + " (since v1.1.1)", "level", map.level.ToString());

        if (OnCharUpgraded != null)
            OnCharUpgraded(map.type);
        }

        return purchaseSucceed;
    }

    public bool tryBuyEnergy()
    {
        if (PlayerData.gems < 1)
        {
            if (OnPurchaseStoreNotEnoughGems != null)
                OnPurchaseStoreNotEnoughGems();

            return false;
        }

        PlayerData.gems -= 1;
        PlayerData.energy += 5;

        return true;
    }

    public void c_buy(string package)
    {
        PurchaseInAppProduct(package);
    }

    #endregion


}
