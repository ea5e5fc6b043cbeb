// Stand-in for the Muneris SDK's Facebook module: logged out until Login, which succeeds only when
// env FACEBOOK_DATA names a JSON file {"me": {"id","name","score"}, "friends": [{"id","name","score"}]};
// Api answers the graph paths "me", "me/friends" and "scores" from that file. Not the real SDK.
using System.Collections;
using UnityEngine;

namespace Muneris.Facebook
{
	public interface IFacebookSessionCallback : IMunerisCallback
	{
		void OnFacebookLogin(FacebookSessionException exception);
	}

	public interface IFacebookApiCallback : IMunerisCallback { void OnFacebookApiRespond(Hashtable graphObject, Hashtable cargo, FacebookApiException exception); }
	public interface IFacebookDialogCallback : IMunerisCallback { }

	public class FacebookSessionException : MunerisException { public FacebookSessionException(string message) : base(message) { } }
	public class FacebookApiException : MunerisException { public FacebookApiException(string message) : base(message) { } }
	public class FacebookDialogException : MunerisException { }

	public static class Facebook
	{
		static Hashtable data;

		static Facebook() { EngineHost.Resetting += () => data = null; }

		public static bool IsLoggedIn() { return data != null; }

		public static void Login()
		{
			Hashtable d = global::Muneris.Muneris.ReadJson("FACEBOOK_DATA") as Hashtable;
			data = d != null && d["me"] is Hashtable ? d : null;
			FacebookSessionException e = data == null ? new FacebookSessionException("login failed: no Facebook data (FACEBOOK_DATA)") : null;
			global::Muneris.Muneris.Dispatch<IFacebookSessionCallback>(c => c.OnFacebookLogin(e));
		}

		// "me": the player; "me/friends": {"data": friends}; "scores": {"data": [{"user": {"id","name"}, "score"}]}
		// for the player and the friends, in file order. The cargo is handed back with the answer.
		public static void Api(string graphPath, Hashtable cargo)
		{
			Hashtable g = null;
			string error = null;
			if (data == null) error = "not logged in";
			else if (graphPath == "me") g = (Hashtable)data["me"];
			else if (graphPath == "me/friends") g = new Hashtable { { "data", Friends() } };
			else if (graphPath == "scores")
			{
				ArrayList scores = new ArrayList();
				ArrayList people = Friends();
				people.Insert(0, data["me"]);
				foreach (Hashtable p in people)
					scores.Add(new Hashtable { { "user", new Hashtable { { "id", p["id"] }, { "name", p["name"] } } }, { "score", p["score"] ?? 0 } });
				g = new Hashtable { { "data", scores } };
			}
			else error = "unknown graph path " + graphPath;
			FacebookApiException e = error == null ? null : new FacebookApiException(error);
			global::Muneris.Muneris.Dispatch<IFacebookApiCallback>(c => c.OnFacebookApiRespond(g, cargo, e));
		}

		static ArrayList Friends() { return new ArrayList((data["friends"] as ArrayList) ?? new ArrayList()); }
	}
}
