/*
 * Receives Muneris SDK callbacks for takeovers, text messages, app events and the virtual store,
 * and turns them into game state. The takeover callbacks keep MunerisController's isShowingAD flag
 * in step with whether an ad is on screen. The request-end callback applies rewards by takeover
 * event name. Results are handed on through public static fields: the continuedByVideo and
 * watchedVideoAd flags, and the iapPackagePriceDict price table, which the package query fills
 * before raising onPriceUpdated.
 */
using UnityEngine;
using System.Collections;
using Muneris;
using Muneris.VirtualStore;
using Muneris.Takeover;
using Muneris.AppEvent;
using System.Collections.Generic;

public class MunerisCallback : IMunerisCallback, IVirtualStoreCallback, ITakeoverCallback, ITextMessageCallback, IAppEventCallback
{
	/// <summary>
	/// Raised after each package query that reports no exception, once the price table has been
	/// updated; it is not raised when the query fails.
	/// </summary>
	public static System.Action onPriceUpdated;

    /// <summary>
    /// Maps package ID to the store's localized price string; it is static, so all instances share
    /// it, and only OnProductPackagesQuery writes to it.
    /// </summary>
    public static Dictionary<string, string> iapPackagePriceDict = new Dictionary<string, string>();

    /// <summary>
    /// Set when a continuebyvideo takeover ends; nothing in this class sets it back to false.
    /// </summary>
    public static bool continuedByVideo = false;
    public static bool watchedVideoAd = false;

    #region TakeOver Methods

    public void OnTakeoverRequestStart(TakeoverEvent takeoverEvent)
    {
        if (takeoverEvent.Event == "dailyVideo")
            Debug.Log("OnTakeoverRequestStart: VAds");

        if (takeoverEvent.Event == "continuebyvideo")
            Debug.Log("OnTakeoverRequestStart: Continue");
    }

    public void OnTakeoverLoaded(TakeoverEvent takeoverEvent)
    {
        // Marks an ad as on screen; Dismiss, Fail and RequestEnd clear the flag again.
        MunerisController.GetInstance().isShowingAD = true;
        if (takeoverEvent.Event == "dailyVideo")
            Debug.Log("OnTakeoverLoaded: VAds");

        if (takeoverEvent.Event == "continuebyvideo")
            Debug.Log("OnTakeoverLoaded: Continue");
    }

    public void OnTakeoverDismiss(TakeoverEvent takeoverEvent)
    {
        MunerisController.GetInstance().isShowingAD = false;
        if (takeoverEvent.Event == "dailyVideo")
            Debug.Log("OnTakeoverDismiss: VAds");

        if (takeoverEvent.Event == "continuebyvideo")
            Debug.Log("OnTakeoverDismiss: Continue");

    }

    public void OnTakeoverFail(TakeoverEvent takeoverEvent, TakeoverException exception)
    {
        MunerisController.GetInstance().isShowingAD = false;

        LogController.Log("OnTakeoverFail: \n " + exception.Message + "\n" + exception.Source + "\n" + exception.StackTrace);
        if (takeoverEvent.Event == "dailyVideo")
            Debug.Log("OnTakeoverFail: VAds");

        if (takeoverEvent.Event == "continuebyvideo")
            Debug.Log("OnTakeoverFail: Continue");
    }

	public void OnTakeoveRequestEnd(TakeoverEvent takeoverEvent)
	{
        MunerisController.GetInstance().isShowingAD = false;

        if (takeoverEvent.Event == "dailyVideo")
        {
            // Only leaves the daily bonus screen for the main menu if the game is still in that
            // state when the video ends.
            if (GameController.GetCurrentGameState() == GameController.gameState.dailyBonus)
            { GameController.GetInstance().guiEvent(GuiEvents.GuiEventType.MainMenu); }
 
			Debug.Log("OnTakeoveRequestEnd: VAds");
        }

        if (takeoverEvent.Event == "continuebyvideo")
        {
            Debug.Log("OnTakeoveRequestEnd: Continue");
            continuedByVideo = true;
        }
        else if(takeoverEvent.Event =="restbyvideo")
        {
        }
        else if (takeoverEvent.Event == "earncoinswithvideo")
        {
            watchedVideoAd = true;
            GameController.GetInstance().enableLuckyDrawButton(true);

            // At seven or more draws, the count gains two more and the earn-coins button is turned
            // off, e.g. 7 becomes 9; below seven, only the lucky draw button is enabled.
            if (GameController.GetInstance().numLuckyDraw >= 7)
            {
                GameController.GetInstance().numLuckyDraw += 2;
                GameController.GetInstance().disableEarnCoinButton();
            }
        }else if(takeoverEvent.Event == "playcornermodebyvideo")
        {
            GameController.GetInstance().OnCornerVideoWatched();
        }
	}

	#endregion

    public void OnEvent(string eventName, System.Collections.Hashtable args)
    {
        
    }

    public void OnTextMessageReceive(TextMessage textMessage)
    {
        MenuController.ShowPopUP(textMessage.GetText("<o>  <o>"));

    }

    public void OnProductsQuery(List<Product> products, VirtualStoreException exception)
    {

    }

    public void OnProductPackagesQuery(List<ProductPackage> productPackages, VirtualStoreException exception)
    {
        if (exception != null)
        {
            Debug.Log("exception " + exception.Message);
            // Returning here skips onPriceUpdated, so listeners keep the previous prices.
            return;
        }

        Debug.Log("OnProductPackagesQuery");
        foreach (ProductPackage p in productPackages)
        {
            Debug.Log("Log: " + p.Name + " " + p.Price + " appstore info: " + (p.AppStoreInfo != null));
    
                // Packages without store info or a localized price are left out of the table
                // rather than stored as null.
                if (p.AppStoreInfo != null && p.AppStoreInfo.LocalPriceWithCurrency != null)
                {
                    Debug.Log("Local Price = " + p.AppStoreInfo.LocalPriceWithCurrency);

                    // Updates the entry in place on repeated queries, since Add would throw on a
                    // duplicate key.
                    if (iapPackagePriceDict.ContainsKey(p.PackageId))
                        iapPackagePriceDict[p.PackageId] = p.AppStoreInfo.LocalPriceWithCurrency;
                    else
                        iapPackagePriceDict.Add(p.PackageId,p.AppStoreInfo.LocalPriceWithCurrency);
                }
        }

        if (onPriceUpdated != null)
        {
            onPriceUpdated();
        }
    }
}
