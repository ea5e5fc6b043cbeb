/*
 * Fetches the Facebook scores of the player and friends through the Muneris callbacks, raises them
 * sorted, then downloads each profile picture. init stores a pending action and logs in if needed,
 * and a successful login runs that action. getScores requests the player's own id first while it
 * is unknown, and the reply to that request chains into the scores request. Each API call carries
 * its path in the cargo table, which is how OnFacebookApiRespond routes the replies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Muneris;
using Muneris.Facebook;

/// <summary>
/// Facebook ranking through Muneris: logs in, fetches the player's id and the scores of the
/// player and friends, and loads their profile pictures.
/// </summary>
public class FBLeaderboardController : MonoBehaviour, IMunerisCallback, IFacebookSessionCallback, IFacebookApiCallback
{
	public enum AfterTokenFetchAction
	{
		None,
		GetScore
	}

	public class ScoreInfo
	{
		public string fbID;
		public string name;
		public string score;
	}

	public static event Action<List<ScoreInfo>> OnScoresGet;
	public static event Action<string, Texture> OnThumbnailGet;

	public string pictureUrl = "https://graph.facebook.com/{0}/picture";

	private static FBLeaderboardController _instance;
	private AfterTokenFetchAction _afterAction = AfterTokenFetchAction.None;
	private string _playerID;

	const string CargoKey = "FBLeaderboardController";
	const string PathMe = "me";
	const string PathScores = "scores";

	public static FBLeaderboardController GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
		Muneris.Muneris.AddCallback(this, new string[0]);
	}

	void OnDestroy()
	{
		Muneris.Muneris.RemoveCallback(this);
	}

	/// <summary>
	/// Logs in when needed, then does the action.
	/// </summary>
	public void init(AfterTokenFetchAction action)
	{
		_afterAction = action;
		if (Facebook.IsLoggedIn())
			doAfterAction();
		else
			Facebook.Login();
	}

	void doAfterAction()
	{
		// The action is cleared before it runs, so one init leads to at most one fetch; a failed
		// login also clears it.
		AfterTokenFetchAction action = _afterAction;
		_afterAction = AfterTokenFetchAction.None;
		if (action == AfterTokenFetchAction.GetScore)
			getScores();
	}

	/// <summary>
	/// The player's own id is asked for first, so that isCurrentPlayer can mark the player's row.
	/// </summary>
	public void getScores()
	{
		request(_playerID == null ? PathMe : PathScores);
	}

	public bool isCurrentPlayer(string fbID)
	{
		return fbID != null && fbID == _playerID;
	}

	void request(string path)
	{
		Hashtable cargo = new Hashtable();
		cargo[CargoKey] = path;
		Facebook.Api(path, cargo);
	}

	public void OnFacebookLogin(FacebookSessionException exception)
	{
		if (exception == null)
			doAfterAction();
		else
			_afterAction = AfterTokenFetchAction.None;
	}

	public void OnFacebookApiRespond(Hashtable graphObject, Hashtable cargo, FacebookApiException exception)
	{
		string path = cargo == null ? null : cargo[CargoKey] as string;
		// Replies without this controller's cargo path, with an error or with no body are dropped,
		// and then OnScoresGet is not raised.
		if (path == null || exception != null || graphObject == null) return;
		if (path == PathMe)
		{
			// Once the id is stored, later getScores calls go straight to the scores request.
			_playerID = Convert.ToString(graphObject["id"]);
			request(PathScores);
		}
		else if (path == PathScores)
		{
			onScores(graphObject["data"] as ArrayList);
		}
	}

	/// <summary>
	/// Entries are {"user": {"id", "name"}, "score"}; the list is raised highest score first.
	/// </summary>
	void onScores(ArrayList data)
	{
		List<ScoreInfo> ls = new List<ScoreInfo>();
		List<long> scores = new List<long>();
		if (data != null)
		{
			foreach (object o in data)
			{
				Hashtable entry = o as Hashtable;
				Hashtable user = entry == null ? null : entry["user"] as Hashtable;
				if (user == null) continue;
				long score = Convert.ToInt64(entry["score"]);
				// Insertion sort that walks past every equal or higher score, so ties keep their
				// arrival order: scores 50, 80, 50 end up as 80, 50, 50.
				int at = 0;
				while (at < scores.Count && scores[at] >= score) at++;
				ScoreInfo si = new ScoreInfo();
				si.fbID = Convert.ToString(user["id"]);
				si.name = Convert.ToString(user["name"]);
				si.score = score.ToString();
				scores.Insert(at, score);
				ls.Insert(at, si);
			}
		}
		if (OnScoresGet != null)
			OnScoresGet(ls);
		// Pictures load only after the list has been raised, and each one is reported separately
		// by its id.
		foreach (ScoreInfo si in ls)
			StartCoroutine(loadThumbnail(si.fbID));
	}

	IEnumerator loadThumbnail(string fbID)
	{
		WWW www = new WWW(string.Format(pictureUrl, fbID));
		yield return www;
		// A failed download raises no event.
		if (string.IsNullOrEmpty(www.error) && OnThumbnailGet != null)
			OnThumbnailGet(fbID, www.texture);
	}
}
