// Stand-in for the Muneris SDK's callback-only modules (app state, banner ads, crash report, push
// notifications, customer support): the interfaces and types the game's callbacks name. Nothing
// here raises them. Not the real SDK.
namespace Muneris.AppState
{
	public interface IAppStateCallback : IMunerisCallback { }
	public class AppStateConflict { }
	public class AppStateBackupException : MunerisException { }
	public class AppStateRestoreException : MunerisException { }
}

namespace Muneris.BannerAd
{
	public interface IBannerAdCallback : IMunerisCallback { }
	public class BannerAdEvent { }
	public class BannerAdResponse { }
	public class BannerAdException : MunerisException { }
}

namespace Muneris.CrashReport
{
	public interface ICrashReportCallback : IMunerisCallback { }
}

namespace Muneris.PushNotification
{
	public interface IPushMessageCallback : IMunerisCallback { }
	public interface IPushNotificationCallback : IMunerisCallback { }
	public class PushMessage : Message { }
	public class GooglePushRegistrationException : MunerisException { }
	public class ApplePushRegistrationException : MunerisException { }
}

namespace Muneris.Customer
{
	// GameController imports this namespace; nothing in it is called.
	internal static class Customer { }
}
