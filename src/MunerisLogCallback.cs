/*
 * Logs every callback it receives from the Muneris SDK, from store queries and purchases to ads,
 * push, crash, app state, Facebook and takeovers. Each handler passes a color name, its own method
 * info and its arguments to Log, which writes one line to the Unity console and a color-tagged
 * block to LogController. Colors group the callbacks: brown for banner ads, white for push
 * registration and app state, olive for messages, green for purchases and events, red for version,
 * Facebook and takeovers, yellow for the rest. OnNewVersionAvailable is the only handler that acts
 * beyond logging.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Muneris;

using Muneris.AppEvent;
using Muneris.AppState;
using Muneris.AppVersionCheck;
using Muneris.BannerAd;
using Muneris.CrashReport;
using Muneris.Facebook;
using Muneris.PushNotification;
using Muneris.Takeover;
using Muneris.VirtualStore;

using UnityEngine;
	
public class MunerisLogCallback : IAppEventCallback, IAppStateCallback, IAppVersionCheckCallback, IBannerAdCallback, IMunerisCallback, ITextMessageCallback, IUntypedMessagecallback, ICrashReportCallback, IFacebookApiCallback, IFacebookDialogCallback, IFacebookSessionCallback, IPushMessageCallback, IPushNotificationCallback, ITakeoverCallback, IProductMessageCallback, IPurchaseStatusCallback, IVirtualStoreCallback
{
public void OnProductsQuery(List<Product> products, VirtualStoreException exception) {
    // ToArray makes the list a single argument, so the logged value is the array's type name, not
    // each product; a null list throws before Log runs.
    Log("yellow", MethodInfo.GetCurrentMethod(), products.ToArray(), exception);
}

public void OnProductPackagesQuery(List<ProductPackage> productPackages, VirtualStoreException exception) {
    Log("yellow", MethodInfo.GetCurrentMethod(), productPackages.ToArray(), exception);
}

public void OnBannerAdInit(BannerAdEvent bannerAdEvent) {
    Log("brown", MethodInfo.GetCurrentMethod(), bannerAdEvent);
}
public void OnBannerAdLoad(BannerAdEvent bannerAdEvent, BannerAdResponse bannerAdResponse) {
    Log("brown", MethodInfo.GetCurrentMethod(), bannerAdEvent, bannerAdResponse);
}
public void OnBannerAdDismiss(BannerAdEvent bannerAdEvent) {
    Log("brown", MethodInfo.GetCurrentMethod(), bannerAdEvent);
}
public void OnBannerAdFail(BannerAdEvent bannerAdEvent, BannerAdException e) {
    Log("brown", MethodInfo.GetCurrentMethod(), bannerAdEvent, e);
}

public void OnNewVersionAvailable(NewAppVersion newAppVersion) {
    Log("red", MethodInfo.GetCurrentMethod());
    // Sends the user to the app store as soon as the SDK reports a newer version.
    newAppVersion.GoToAppStore();
}

public void OnPushMessageReceive(PushMessage pushMessage) {
    Log("yellow", MethodInfo.GetCurrentMethod(), pushMessage);
}

public void OnUntypedMessageReceive (Message message) {
    Log("olive", MethodInfo.GetCurrentMethod(), message);
}
public void OnTextMessageReceive (TextMessage textMessage) {
    Log("olive", MethodInfo.GetCurrentMethod(), textMessage);
}
public void OnGooglePushRegister(string registrationId, GooglePushRegistrationException e) {
    Log("white", MethodInfo.GetCurrentMethod(), registrationId, e);
}
public void OnGooglePushUnregister(string registrationId, GooglePushRegistrationException e) {
    Log("white", MethodInfo.GetCurrentMethod(), registrationId, e);
}
public void OnApplePushRegister(string registrationId, ApplePushRegistrationException e) {
    Log("white", MethodInfo.GetCurrentMethod(), registrationId, e);
}

public void OnPreviousSessionCrash () {
    Log("yellow", MethodInfo.GetCurrentMethod());
}

public void OnPreviousCrashDetect () {
    Log("yellow", MethodInfo.GetCurrentMethod());
}
	
public void OnAppStateBackup(string owner, AppStateBackupException exception) {
    Log("white", MethodInfo.GetCurrentMethod(), owner, exception);
}
public void OnAppStateRestore(string owner, AppStateRestoreException exception) {
    Log("white", MethodInfo.GetCurrentMethod(), owner, exception);
}
public void OnAppStateConflict(string owner, AppStateConflict appStateConflict) {
    Log("white", MethodInfo.GetCurrentMethod(), owner, appStateConflict);
}

public void OnProductMessageReceive(ProductMessage productMessage) {
    Log("green", MethodInfo.GetCurrentMethod(), productMessage);
}
public void OnEvent(string eventName, Hashtable args) {
    // A copy, so the caller's Hashtable is left as it was.
    args = new Hashtable(args);
    // Hashtable.Add throws ArgumentException if args already holds this key, and a null args makes
    // the copy constructor throw first.
    args.Add("(event name)", eventName);
    Log("green", MethodInfo.GetCurrentMethod(), args);
}
public void OnProductPackagePurchase(ProductPackage productPackage, VirtualStoreException exception) {
    Log("green", MethodInfo.GetCurrentMethod(), productPackage, exception);
}
public void OnProductPackageDefer(ProductPackage productPackage, VirtualStoreException exception) {
    Log("green", MethodInfo.GetCurrentMethod(), productPackage, exception);
}
public void OnProductPackageRestore(List<ProductPackage> productPackages, VirtualStoreException exception) {
    Log("green", MethodInfo.GetCurrentMethod(), productPackages, exception);
}
public void OnProductPurchaseComplete(ProductPackage productPackage) {
    Log("green", MethodInfo.GetCurrentMethod(), productPackage);
}
public void OnProductPurchaseFail(ProductPackage productPackage, VirtualStoreException e) {
    Log("green", MethodInfo.GetCurrentMethod(), productPackage, e);
}
public void OnProductPurchaseCancel(ProductPackage productPackage) {
    Log("green", MethodInfo.GetCurrentMethod(), productPackage);
}
public void OnProductRestoreComplete(ArrayList productPackages) {
    Log("green", MethodInfo.GetCurrentMethod(), productPackages);
}
public void OnProductRestoreFail(VirtualStoreException e) {
    Log("green", MethodInfo.GetCurrentMethod(), e);
}

public void OnFacebookLogin(FacebookSessionException exception) {
    Log("red", MethodInfo.GetCurrentMethod(), exception);
}

public void OnFacebookLogout(FacebookSessionException exception) {
    Log("red", MethodInfo.GetCurrentMethod(), exception);
}

public void OnFacebookDialogRespond(Hashtable response, Hashtable cargo, FacebookDialogException exception) {
    // The exception argument is not passed to Log, so only the response and cargo show; the API
    // handler below does the same.
    Log("red", MethodInfo.GetCurrentMethod(), response, cargo);
}

public void OnFacebookApiRespond(Hashtable graphObject, Hashtable cargo, FacebookApiException exception) {
    Log("red", MethodInfo.GetCurrentMethod(), graphObject, cargo);
}
	
public void OnTakeoverRequestStart (TakeoverEvent takeoverEvent) {
    Log("red", MethodInfo.GetCurrentMethod(), takeoverEvent);
}

public void OnTakeoverLoaded(TakeoverEvent takeoverEvent) {
    Log("red", MethodInfo.GetCurrentMethod(), takeoverEvent);
}

public void OnTakeoverDismiss(TakeoverEvent takeoverEvent) {
    Log("red", MethodInfo.GetCurrentMethod(), takeoverEvent);
}

public void OnTakeoverFail(TakeoverEvent takeoverEvent, TakeoverException munerisException) {
    // Logs the exception's Message string, so its type shows as String.
    Log("red", MethodInfo.GetCurrentMethod(), takeoverEvent, munerisException.Message);
}

public void OnTakeoveRequestEnd(TakeoverEvent takeoverEvent) {
    Log("red", MethodInfo.GetCurrentMethod(), takeoverEvent);
}
	
/// <summary>
/// Maps the color name to a hex code; yellow and any unknown name fall back to FFFF00, e.g. "olive"
/// gives 99FF00.
/// </summary>
private void Log(string color, MethodBase method, params object[] parameters) {
    string c = "FFFF00";
    if (color == "red") {
        c = "FF0000";
    }
    else if (color == "green") {
        c = "00FF00";
    }
    else if (color == "white") {
        c = "FFFFFF";
    }
    else if (color == "olive") {
        c = "99FF00";
    }
    else if (color == "brown") {
        c = "999900";
    }
    // The parameters array is passed as one format argument, so this console line shows the array
    // type rather than its values.
    Debug.Log(string.Format("color {0} method {1} params{2}", color, method.Name, parameters));
    // Each argument becomes one line with its type name: null prints "null", a Hashtable goes
    // through toJson, and anything else uses ToString, e.g. paramType:String value:abc.
    IEnumerable<string> selectedParameters = parameters.Select(p => p == null ? "null" : string.Format("paramType:{0} value:{1}", p.GetType().Name, p is Hashtable ? (p as  Hashtable).toJson() : p.ToString()));
    // The bracketed hex codes set the text color and [-] ends the last one: gray labels, the
    // method name in the chosen color, then the parameter lines joined by newlines.
    LogController.Log(string.Format("*************[999999]\n [LogCallback] \n method:[-][{2}]{0}[-][999999] \n parameters:[-]{1}[999999] \n[-]*************", method.Name, string.Join("\n", selectedParameters.ToArray()), c));
    
}
}
