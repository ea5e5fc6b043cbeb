// Stand-in for the Muneris SDK's callback-only modules (app state, banner ads, crash report, push
// notifications, customer support): the interfaces and types the game's callbacks name. Nothing
// here raises them. Not the real SDK.
namespace Muneris.AppState
{
	public interface IAppStateCallback : IMunerisCallback
	{
		void OnAppStateBackup(string owner, AppStateBackupException exception);
		void OnAppStateRestore(string owner, AppStateRestoreException exception);
		void OnAppStateConflict(string owner, AppStateConflict appStateConflict);
	}
	public class AppStateConflict { }
	public class AppStateBackupException : MunerisException { public AppStateBackupException(string message) : base(message) { } }
	public class AppStateRestoreException : MunerisException { public AppStateRestoreException(string message) : base(message) { } }
}

namespace Muneris.BannerAd
{
	public interface IBannerAdCallback : IMunerisCallback
	{
		void OnBannerAdInit(BannerAdEvent bannerAdEvent);
		void OnBannerAdLoad(BannerAdEvent bannerAdEvent, BannerAdResponse bannerAdResponse);
		void OnBannerAdDismiss(BannerAdEvent bannerAdEvent);
		void OnBannerAdFail(BannerAdEvent bannerAdEvent, BannerAdException e);
	}
	public class BannerAdEvent { }
	public class BannerAdResponse { }
	public class BannerAdException : MunerisException { public BannerAdException(string message) : base(message) { } }
}

namespace Muneris.CrashReport
{
	public interface ICrashReportCallback : IMunerisCallback
	{
		void OnPreviousSessionCrash();
		void OnPreviousCrashDetect();
	}
}

namespace Muneris.PushNotification
{
	public interface IPushMessageCallback : IMunerisCallback { void OnPushMessageReceive(PushMessage pushMessage); }
	public interface IPushNotificationCallback : IMunerisCallback
	{
		void OnGooglePushRegister(string registrationId, GooglePushRegistrationException e);
		void OnGooglePushUnregister(string registrationId, GooglePushRegistrationException e);
		void OnApplePushRegister(string registrationId, ApplePushRegistrationException e);
	}
	public class PushMessage : Message { }
	public class GooglePushRegistrationException : MunerisException { public GooglePushRegistrationException(string message) : base(message) { } }
	public class ApplePushRegistrationException : MunerisException { public ApplePushRegistrationException(string message) : base(message) { } }
}

namespace Muneris.Customer
{
	// GameController imports this namespace; nothing in it is called.
	internal static class Customer { }
}
