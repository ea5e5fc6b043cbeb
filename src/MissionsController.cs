/*
 * Tracks one-time player missions. Flags loaded from PlayerData in Start are checked against the
 * live run every frame while the game is playing, and against account data (characters, power-up
 * levels) each time a run is prepared. Every hit goes through missionAccomplished, which unlocks
 * the Play Games achievement, logs an analytics event, plays the mission sound and raises both
 * static events. A GlobalSettings switch chooses whether saving and rewarding happen at once or
 * wait until GameController reports the finished distance, with deferred missions held in
 * accomplishedThisRun. Static helpers map each mission to its title, description and achievement
 * ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionsController : MonoBehaviour
{
	/// <summary>
	/// Values 0 to 33 are real missions and NONE (34) marks the end, because MissionsViewController
	/// loops up to NONE to build its buttons. A new mission needs a value below NONE, with NONE
	/// moved up. It also needs a flag, a load line, a check and an entry in every switch below.
	/// </summary>
	public enum MissionList{Run500 = 0, Coin100 = 1, Score25K = 2, Run1000 = 3, Run500NoCoin = 4, Coin250 = 5, Score50K = 6, StarBonus = 7, Run2500 = 8, Coin500 = 9, Resurrect = 10, BasicPowers = 11, Score100K = 12, Coin750 = 13, Ahead = 14, Run2500NoTrip = 15, Run1000NoCoin = 16, Run5000 = 17, Run5000NoTrip = 18, Score250K = 19, Resurrect2 = 20, Coin1000 = 21, Score500K = 22, FullPowers = 23, Char2 = 24, Score1M = 25, Coin2500 = 26, Char3 = 27, Run10000 = 28, Coin5000 = 29, Score2M500K = 30, Score5M = 31, Run1MNoPowerUp = 32, Score100M = 33, NONE=34};
	
	/// <summary>
	/// Raised from missionAccomplished after OnMissionUnlocked and after the sound starts. It is
	/// null-checked, so having no subscribers is fine.
	/// </summary>
	public static event System.Action<MissionList> OnMissionCompleted;
	/// <summary>
	/// Raised before OnMissionCompleted for the same mission; both fire once per accomplishment.
	/// </summary>
	public static event System.Action<MissionList> OnMissionUnlocked;
	
	/// <summary>
	/// Set in Awake; if the scene holds more than one MissionsController, the one that wakes last
	/// is the one returned.
	/// </summary>
	private static MissionsController _instance;
	/// <summary>
	/// Scene reference read every frame in Update for game state, score, coins, distance and
	/// counters, so Update fails if it is left unassigned.
	/// </summary>
	public GameController gameController;
	
	/// <summary>
	/// Missions reached in the current run, in the order they fired, cleared by onPrepareRun. In
	/// deferred mode this is the list that gets saved and rewarded at finish. A mission's flag
	/// keeps it from being added twice, unless the flags are reloaded from PlayerData mid-run.
	/// </summary>
	public List<MissionList> accomplishedThisRun = new List<MissionList>();
	
	public bool commitMissionsOnGameOver;
	
	#region mission properties
	/// <summary>
	/// One flag per mission, where true means done. Every check tests the flag first, so a finished
	/// mission does not fire again. The flags start false and only get saved values in
	/// UpdateMissionFromPlayerData. In deferred mode a flag turns true before PlayerData is
	/// written, so it can be true here while still false in storage.
	/// </summary>
	private bool Score100M;
	private bool Run1MNoPowerUp;
	private bool Score5M;
	private bool Score2M500K;
	private bool Coin5000;
	private bool Run10000;
	private bool Char3;
	private bool Coin2500;
	private bool Score1M;
	private bool Char2;
	private bool FullPowers;
	private bool Score500K;
	private bool Coin1000;
	private bool Resurrect2;
	private bool Score250K;
	private bool Run5000NoTrip;
	private bool Run5000;
	private bool Run1000NoCoin;
	private bool Run2500NoTrip;
	private bool Ahead;
	private bool Run500;
	private bool Coin100;
	private bool Score25K;
	private bool Run1000;
	private bool Run500NoCoin;
	private bool Coin250;
	private bool Score50K;
	private bool StarBonus;
	private bool Run2500;
	private bool Coin500;
	private bool Resurrect;
	private bool BasicPowers;
	private bool Score100K;
	private bool Coin750;
	#endregion		
	#region singleton
	/// <summary>
	/// Logs an error when no MissionsController has run Awake yet but still returns the null
	/// instance, so callers get null rather than an exception here.
	/// </summary>
	public static MissionsController GetInstance()
	{
		if(_instance == null) Debug.LogError("MissionsController uninitialized");
		return _instance;
	}

	/// <summary>
	/// Subscribing in Awake puts the GameController listeners in place before any Start method in
	/// the scene runs, and so before a run can be prepared.
	/// </summary>
	void Awake()
	{
		_instance = this;
		addListeners();
	}
	
	/// <summary>
	/// Undoes both GameController subscriptions and the sound-volume subscription added in Start.
	/// Without this, the static events would keep calling this destroyed object.
	/// </summary>
	void OnDestroy()
	{
		removeListeners();
	}	
	#endregion

	/// <summary>
	/// Needs an AudioSource on the same GameObject, because the legacy audio shortcut is used here,
	/// in onSoundVolumeChanged and in missionAccomplished.
	/// </summary>
	void Start()
	{
		audio.clip = AudioContainer.getAudioClip("mission");
		audio.volume = PlayerData.settingsSoundVolume;
		PlayerData.OnSoundVolumeChanged+=onSoundVolumeChanged;
		UpdateMissionFromPlayerData();
	}

	#region init
	/// <summary>
	/// Public so the flags can be refreshed after the saved data changes elsewhere. It overwrites
	/// every in-memory flag, including any set true this session that have not been written to
	/// PlayerData yet.
	/// </summary>
	public void UpdateMissionFromPlayerData()
	{
		// Each flag is read with its own enum key, so a flag and its key must stay paired when
		// lines are added or moved.
		Score100M = PlayerData.getMission(MissionList.Score100M);
		Run1MNoPowerUp = PlayerData.getMission(MissionList.Run1MNoPowerUp);
		Score5M = PlayerData.getMission(MissionList.Score5M);
		Score2M500K = PlayerData.getMission(MissionList.Score2M500K);
		Coin5000 = PlayerData.getMission(MissionList.Coin5000);
		Run10000 = PlayerData.getMission(MissionList.Run10000);
		Char3 = PlayerData.getMission(MissionList.Char3);
		Coin2500 = PlayerData.getMission(MissionList.Coin2500);
		Score1M = PlayerData.getMission(MissionList.Score1M);
		Char2 = PlayerData.getMission(MissionList.Char2);
		FullPowers = PlayerData.getMission(MissionList.FullPowers);
		Score500K = PlayerData.getMission(MissionList.Score500K);
		Coin1000 = PlayerData.getMission(MissionList.Coin1000);
		Resurrect2 = PlayerData.getMission(MissionList.Resurrect2);
		Score250K = PlayerData.getMission(MissionList.Score250K);
		Run5000NoTrip = PlayerData.getMission(MissionList.Run5000NoTrip);
		Run5000 = PlayerData.getMission(MissionList.Run5000);
		Run1000NoCoin = PlayerData.getMission(MissionList.Run1000NoCoin);
		Run2500NoTrip = PlayerData.getMission(MissionList.Run2500NoTrip);
		Ahead = PlayerData.getMission(MissionList.Ahead);
		Run500 = PlayerData.getMission(MissionList.Run500);
		Coin100 = PlayerData.getMission(MissionList.Coin100);
		Score25K = PlayerData.getMission(MissionList.Score25K);
		Run1000 = PlayerData.getMission(MissionList.Run1000);
		Run500NoCoin = PlayerData.getMission(MissionList.Run500NoCoin);
		Coin250 = PlayerData.getMission(MissionList.Coin250);
		Score50K = PlayerData.getMission(MissionList.Score50K);
		StarBonus = PlayerData.getMission(MissionList.StarBonus);
		Run2500 = PlayerData.getMission(MissionList.Run2500);
		Coin500 = PlayerData.getMission(MissionList.Coin500);
		Resurrect = PlayerData.getMission(MissionList.Resurrect);
		BasicPowers = PlayerData.getMission(MissionList.BasicPowers);
		Score100K = PlayerData.getMission(MissionList.Score100K);
		Coin750 = PlayerData.getMission(MissionList.Coin750);
	}
	#endregion

	#region game and event methods
	/// <summary>
	/// Paired with removeListeners. onPrepareRun resets the run list and checks account missions,
	/// and the finished-distance handler commits deferred missions.
	/// </summary>
	void addListeners()
	{
		GameController.OnPrepareRun += onPrepareRun;
		GameController.OnGameFinishedDistance+=HandleGameControllerOnGameFinishedDistance;
	}
	
	void removeListeners()
	{
		GameController.OnPrepareRun -= onPrepareRun;
		GameController.OnGameFinishedDistance-=HandleGameControllerOnGameFinishedDistance;
		PlayerData.OnSoundVolumeChanged-=onSoundVolumeChanged;
	}
	
	/// <summary>
	/// Clearing comes before the check on purpose. Account missions found here go into the new
	/// run's list, so in deferred mode they are saved and rewarded when that run finishes.
	/// </summary>
	void onPrepareRun()
	{
		accomplishedThisRun.Clear();
		checkNonGameplayMissions();
	}
	
	#endregion

	#region custom methods

	/// <summary>
	/// Checks the non gameplay missions.
	/// called at prepare run so that UI is updated.
	/// </summary>
	public void checkNonGameplayMissions()
	{
		// Checks run highest tier first. With 3 characters unlocked and neither flag set, Char3
		// fires and then Char2 in the same call. Likewise, with all five power-ups at 5,
		// FullPowers fires before BasicPowers.
		if(!Char3 && PlayerData.numCharactersUnlocked >= 3)
		{
			Char3 = true;
			missionAccomplished(MissionList.Char3);
		}
		if(!Char2 && PlayerData.numCharactersUnlocked >= 2)
		{
			Char2 = true;
			missionAccomplished(MissionList.Char2);
		}
		// All five upgrade levels must be 5 or more; BasicPowers below needs every one at 2 or
		// more.
		if(!FullPowers && PlayerData.powerupBoost >= 5 && PlayerData.powerupCoinValues >= 5 && PlayerData.powerupInvisibility >= 5 && PlayerData.powerupMagnet >= 5 && PlayerData.powerupMegaCoin >= 5)
		{
			FullPowers = true;
			missionAccomplished(MissionList.FullPowers);
		}
		if(!BasicPowers && PlayerData.powerupBoost >= 2 && PlayerData.powerupCoinValues >= 2 && PlayerData.powerupInvisibility >= 2 && PlayerData.powerupMagnet >= 2 && PlayerData.powerupMegaCoin >= 2)
		{
			BasicPowers = true;
			missionAccomplished(MissionList.BasicPowers);
		}
	}
	/// <summary>
	/// Runs every frame but does nothing unless the state is playing. Each check is independent, so
	/// one frame can complete several missions. A score jump from 20000 to 600000 fires Score500K,
	/// Score250K, Score25K, Score50K and Score100K, in that order, within the same frame.
	/// </summary>
	void Update () 
	{
		//only check during gameplay
		if(gameController.currentGameState == GameController.gameState.playing)
		{
			//	Score 100000000 points
			if(!Score100M && gameController.currentScore >= 100000000)
			{
				Score100M = true;
				missionAccomplished(MissionList.Score100M);
			}
			//	Run 1 mil meters without Power Ups
			if(!Run1MNoPowerUp && gameController.playerController.distanceTravelled >= 1000000 && gameController.numPowerupsCollected <= 0)
			{
				Run1MNoPowerUp = true;
				missionAccomplished(MissionList.Run1MNoPowerUp);
			}
			//	Score 5000000 points
			if(!Score5M && gameController.currentScore >= 5000000)
			{
				Score5M = true;
				missionAccomplished(MissionList.Score5M);
			}
			//	Score 2500000 points
			if(!Score2M500K && gameController.currentScore >= 2500000)
			{
				Score2M500K = true;
				missionAccomplished(MissionList.Score2M500K);
			}
			//	Collect 5000 coins
			if(!Coin5000 && gameController.currentCoins >= 5000)
			{
				Coin5000 = true;
				missionAccomplished(MissionList.Coin5000);
			}
			//	Run 10000 meters
			if(!Run10000 && gameController.playerController.distanceTravelled >= 10000)
			{
				Run10000 = true;
				missionAccomplished(MissionList.Run10000);
			}
			//	Collect 2500 coins
			if(!Coin2500 && gameController.currentCoins >= 2500)
			{
				Coin2500 = true;
				missionAccomplished(MissionList.Coin2500);
			}
			//	Score 1000000 points
			if(!Score1M && gameController.currentScore >= 1000000)
			{
				Score1M = true;
				missionAccomplished(MissionList.Score1M);
			}
			//	Score 500000 points
			if(!Score500K && gameController.currentScore >= 500000)
			{
				Score500K = true;
				missionAccomplished(MissionList.Score500K);
			}
			//	Collect 1000 coins
			if(!Coin1000 && gameController.currentCoins >= 1000)
			{
				Coin1000 = true;
				missionAccomplished(MissionList.Coin1000);
			}
			//	Use Resurrection 1 time
			if(!Resurrect)
			{
				// Uses exact matches: it fires on a frame where numResurrectUsed or
				// getContinueTimes() equals 1.
				if(gameController.numResurrectUsed == 1 || gameController.getContinueTimes() == 1)
				{
					Resurrect = true;
					missionAccomplished(MissionList.Resurrect);
				}
			}
			//	Use Resurrection 2 time
			if(!Resurrect2)
			{
				// Same pattern with 2, so a run that already fired Resurrect can fire Resurrect2
				// on a later frame.
				if(gameController.numResurrectUsed == 2 || gameController.getContinueTimes() == 2)
				{
					Resurrect2 = true;
					missionAccomplished(MissionList.Resurrect2);
				}
			}
			//	Score 250000 points
			if(!Score250K && gameController.currentScore >= 250000)
			{
				Score250K = true;
				missionAccomplished(MissionList.Score250K);
			}
			//	Run 5000 meters without tripping
			if(!Run5000NoTrip && gameController.playerController.distanceTravelled >= 5000 && 
				gameController.numStumbles == 0)
			{
				Run5000NoTrip = true;
				missionAccomplished(MissionList.Run5000NoTrip);
			}
			//	Run 5000 meters
			if(!Run5000 && gameController.playerController.distanceTravelled >= 5000)
			{
				Run5000 = true;
				missionAccomplished(MissionList.Run5000);
			}
			//	Run 1 km without collecting a single coin
			if(!Run1000NoCoin && gameController.playerController.distanceTravelled >= 1000 && gameController.currentCoins == 0)
			{
				Run1000NoCoin = true;
				missionAccomplished(MissionList.Run1000NoCoin);
			}
			//	Run 2500 meters without tripping
			if(!Run2500NoTrip && gameController.playerController.distanceTravelled >= 2500 && gameController.numStumbles == 0)
			{
				Run2500NoTrip = true;
				missionAccomplished(MissionList.Run2500NoTrip);
			}
			//	Use an Ahead Power Ups
			if(!Ahead && gameController.isAheadUsed)
			{
				Ahead = true;
				missionAccomplished(MissionList.Ahead);
			}
			//	Run 500 meters
			if(!Run500 && gameController.playerController.distanceTravelled >= 500)
			{
				Run500 = true;
				missionAccomplished(MissionList.Run500);
			}
			//	Collect 100 coins
			if(!Coin100 && gameController.currentCoins >= 100)
			{
				Coin100 = true;
				missionAccomplished(MissionList.Coin100);
			}
			//	Score 25000 points
			if(!Score25K && gameController.currentScore >= 25000)
			{
				Score25K = true;
				missionAccomplished(MissionList.Score25K);
			}
			//	Run 1 km
			if(!Run1000 && gameController.playerController.distanceTravelled >= 1000)
			{
				Run1000 = true;
				missionAccomplished(MissionList.Run1000);
			}
			//	Run 500 meters without collecting a single coin
			if(!Run500NoCoin && gameController.playerController.distanceTravelled >= 500 && gameController.currentCoins == 0)
			{
				Run500NoCoin = true;
				missionAccomplished(MissionList.Run500NoCoin);
			}
			//	Collect 250 coins
			if(!Coin250 && gameController.currentCoins >= 250)
			{
				Coin250 = true;
				missionAccomplished(MissionList.Coin250);
			}
			//	Score 50000 points
			if(!Score50K && gameController.currentScore >= 50000)
			{
				Score50K = true;
				missionAccomplished(MissionList.Score50K);
			}
			//	Score 100000 points
			if(!Score100K && gameController.currentScore >= 100000)
			{
				Score100K = true;
				missionAccomplished(MissionList.Score100K);
			}
			//	Run 2.5km
			if(!Run2500 && gameController.playerController.distanceTravelled >= 2500)
			{
				Run2500 = true;
				missionAccomplished(MissionList.Run2500);
			}
			//	Collect 500 coins
			if(!Coin500 && gameController.currentCoins >= 500)
			{
				Coin500 = true;
				missionAccomplished(MissionList.Coin500);
			}
			//	Collect 750 coins
			if(!Coin750 && gameController.currentCoins >= 750)
			{
				Coin750 = true;
				missionAccomplished(MissionList.Coin750);
			}
			//	Fill Star Meter 3 times in a row
			if(!StarBonus && gameController.starSegmentLevel >= 3)
			{
				StarBonus = true;
				missionAccomplished(MissionList.StarBonus);
			}
		}	
	}
	#endregion
	#region gplus integration methods
	
	/// <summary>
	/// Display title for each mission; NONE or any value without a case gets "?".
	/// </summary>
	public static string getMissionName(MissionList mission)
	{
		switch(mission)
		{
		case MissionList.Run500:
			return "Amateur Jogger";
		case MissionList.Coin100:
			return "Spare Change?";
		case MissionList.Score25K:
			return "Explorer";
		case MissionList.Run1000:
			return "Average Jogger";
		case MissionList.Run500NoCoin:
			return "Poor Run";
		case MissionList.Coin250:
			return "Saving Up";
		case MissionList.Score50K:
			return "Collector";
		case MissionList.StarBonus:
			return "Bonus FTW!";
		case MissionList.Run2500:
			return "Survivor";
		case MissionList.Coin500:
			return "Save Some More!";
		case MissionList.Resurrect:
			return "Resurrected!";
		case MissionList.BasicPowers:
			return "All Prepped";
		case MissionList.Score100K:
			return "Running Hero";
		case MissionList.Coin750:
			return "Coin Grabber";
		case MissionList.Ahead:
			return "Getting Ahead";
		case MissionList.Run2500NoTrip:
			return "Stone Feet";
		case MissionList.Run1000NoCoin:
			return "Money Is Evil";
		case MissionList.Run5000:
			return "The Marathon";
		case MissionList.Run5000NoTrip:
			return "Looking Ahead";
		case MissionList.Score250K:
			return "The Legend";
		case MissionList.Resurrect2:
			return "Resurrected Again!";
		case MissionList.Coin1000:
			return "The Baller";
		case MissionList.Score500K:
			return "The Supreme Legend";
		case MissionList.FullPowers:
			return "Power Runner";
		case MissionList.Char2:
			return "A Companion";
		case MissionList.Score1M:
			return "The Extreme Legend";
		case MissionList.Coin2500:
			return "Money is Gold";
		case MissionList.Char3:
			return "The Three Muskateers";
		case MissionList.Run10000:
			return "Around The World!";
		case MissionList.Coin5000:
			return "Money is Life";
		case MissionList.Score2M500K:
			return "The Extraordinary";
		case MissionList.Score5M:
			return "Is That Even Possible?";
		case MissionList.Run1MNoPowerUp:
			return "The Iron Runner";
		case MissionList.Score100M:
			return "Off The Chart!";
		default:
			return "?";
		}
	}
	/// <summary>
	/// Gives the ID passed to PlayGameServices.unlockAchievement in missionAccomplished. These
	/// strings must match getGPGSMissionFromID exactly for a round trip to return the same mission.
	/// NONE gives "?".
	/// </summary>
	public static string getGPGSMissionID(MissionList mission)
	{
		switch(mission)
		{
		case MissionList.Run500:
			return "GPGS_ACHIEVEMENT_ID_RUN500";
		case MissionList.Coin100:
			return "GPGS_ACHIEVEMENT_ID_COIN100";
		case MissionList.Score25K:
			return "GPGS_ACHIEVEMENT_ID_SCORE25K";
		case MissionList.Run1000:
			return "GPGS_ACHIEVEMENT_ID_RUN1000";
		case MissionList.Run500NoCoin:
			return "GPGS_ACHIEVEMENT_ID_RUN500NOCOIN";
		case MissionList.Coin250:
			return "GPGS_ACHIEVEMENT_ID_COIN250";
		case MissionList.Score50K:
			return "GPGS_ACHIEVEMENT_ID_SCORE50K";
		case MissionList.StarBonus:
			return "GPGS_ACHIEVEMENT_ID_STARBONUS";
		case MissionList.Run2500:
			return "GPGS_ACHIEVEMENT_ID_RUN2500";
		case MissionList.Coin500:
			return "GPGS_ACHIEVEMENT_ID_COIN500";
		case MissionList.Resurrect:
			return "GPGS_ACHIEVEMENT_ID_RESURRECT";
		case MissionList.BasicPowers:
			return "GPGS_ACHIEVEMENT_ID_BASICPOWERS";
		case MissionList.Score100K:
			return "GPGS_ACHIEVEMENT_ID_SCORE100K";
		case MissionList.Coin750:
			return "GPGS_ACHIEVEMENT_ID_COIN750";
		case MissionList.Ahead:
			return "GPGS_ACHIEVEMENT_ID_AHEAD";
		case MissionList.Run2500NoTrip:
			return "GPGS_ACHIEVEMENT_ID_RUN2500NOTRIP";
		case MissionList.Run1000NoCoin:
			return "GPGS_ACHIEVEMENT_ID_RUN1000NOCOIN";
		case MissionList.Run5000:
			return "GPGS_ACHIEVEMENT_ID_RUN5000";
		case MissionList.Run5000NoTrip:
			return "GPGS_ACHIEVEMENT_ID_RUN5000NOTRIP";
		case MissionList.Score250K:
			return "GPGS_ACHIEVEMENT_ID_SCORE250K";
		case MissionList.Resurrect2:
			return "GPGS_ACHIEVEMENT_ID_RESURRECT2";
		case MissionList.Coin1000:
			return "GPGS_ACHIEVEMENT_ID_COIN1000";
		case MissionList.Score500K:
			return "GPGS_ACHIEVEMENT_ID_SCORE500K";
		case MissionList.FullPowers:
			return "GPGS_ACHIEVEMENT_ID_FULLPOWERS";
		case MissionList.Char2:
			return "GPGS_ACHIEVEMENT_ID_CHAR2";
		case MissionList.Score1M:
			return "GPGS_ACHIEVEMENT_ID_SCORE1M";
		case MissionList.Coin2500:
			return "GPGS_ACHIEVEMENT_ID_COIN2500";
		case MissionList.Char3:
			return "GPGS_ACHIEVEMENT_ID_CHAR3";
		case MissionList.Run10000:
			return "GPGS_ACHIEVEMENT_ID_RUN10000";
		case MissionList.Coin5000:
			return "GPGS_ACHIEVEMENT_ID_COIN5000";
		case MissionList.Score2M500K:
			return "GPGS_ACHIEVEMENT_ID_SCORE2M500K";
		case MissionList.Score5M:
			return "GPGS_ACHIEVEMENT_ID_SCORE5M";
		case MissionList.Run1MNoPowerUp:
			return "GPGS_ACHIEVEMENT_ID_RUN1MNOPOWERUP";
		case MissionList.Score100M:
			return "GPGS_ACHIEVEMENT_ID_SCORE100M";
		default:
			return "?";
		}
	}
	/// <summary>
	/// Inverse of getGPGSMissionID; the string match is exact and case-sensitive.
	/// </summary>
	public static MissionList getGPGSMissionFromID(string missionID)
	{
		switch(missionID)
		{
		case "GPGS_ACHIEVEMENT_ID_RUN500":
			return MissionList.Run500;
		case "GPGS_ACHIEVEMENT_ID_COIN100":
			return MissionList.Coin100;
		case "GPGS_ACHIEVEMENT_ID_SCORE25K":
			return MissionList.Score25K;
		case "GPGS_ACHIEVEMENT_ID_RUN1000":
			return MissionList.Run1000;
		case "GPGS_ACHIEVEMENT_ID_RUN500NOCOIN":
			return MissionList.Run500NoCoin;
		case "GPGS_ACHIEVEMENT_ID_COIN250":
			return MissionList.Coin250;
		case "GPGS_ACHIEVEMENT_ID_SCORE50K":
			return MissionList.Score50K;
		case "GPGS_ACHIEVEMENT_ID_STARBONUS":
			return MissionList.StarBonus;
		case "GPGS_ACHIEVEMENT_ID_RUN2500":
			return MissionList.Run2500;
		case "GPGS_ACHIEVEMENT_ID_COIN500":
			return MissionList.Coin500;
		case "GPGS_ACHIEVEMENT_ID_RESURRECT":
			return MissionList.Resurrect;
		case "GPGS_ACHIEVEMENT_ID_BASICPOWERS":
			return MissionList.BasicPowers;
		case "GPGS_ACHIEVEMENT_ID_SCORE100K":
			return MissionList.Score100K;
		case "GPGS_ACHIEVEMENT_ID_COIN750":
			return MissionList.Coin750;
		case "GPGS_ACHIEVEMENT_ID_AHEAD":
			return MissionList.Ahead;
		case "GPGS_ACHIEVEMENT_ID_RUN2500NOTRIP":
			return MissionList.Run2500NoTrip;
		case "GPGS_ACHIEVEMENT_ID_RUN1000NOCOIN":
			return MissionList.Run1000NoCoin;
		case "GPGS_ACHIEVEMENT_ID_RUN5000":
			return MissionList.Run5000;
		case "GPGS_ACHIEVEMENT_ID_RUN5000NOTRIP":
			return MissionList.Run5000NoTrip;
		case "GPGS_ACHIEVEMENT_ID_SCORE250K":
			return MissionList.Score250K;
		case "GPGS_ACHIEVEMENT_ID_RESURRECT2":
			return MissionList.Resurrect2;
		case "GPGS_ACHIEVEMENT_ID_COIN1000":
			return MissionList.Coin1000;
		case "GPGS_ACHIEVEMENT_ID_SCORE500K":
			return MissionList.Score500K;
		case "GPGS_ACHIEVEMENT_ID_FULLPOWERS":
			return MissionList.FullPowers;
		case "GPGS_ACHIEVEMENT_ID_CHAR2":
			return MissionList.Char2;
		case "GPGS_ACHIEVEMENT_ID_SCORE1M":
			return MissionList.Score1M;
		case "GPGS_ACHIEVEMENT_ID_COIN2500":
			return MissionList.Coin2500;
		case "GPGS_ACHIEVEMENT_ID_CHAR3":
			return MissionList.Char3;
		case "GPGS_ACHIEVEMENT_ID_RUN10000":
			return MissionList.Run10000;
		case "GPGS_ACHIEVEMENT_ID_COIN5000":
			return MissionList.Coin5000;
		case "GPGS_ACHIEVEMENT_ID_SCORE2M500K":
			return MissionList.Score2M500K;
		case "GPGS_ACHIEVEMENT_ID_SCORE5M":
			return MissionList.Score5M;
		case "GPGS_ACHIEVEMENT_ID_RUN1MNOPOWERUP":
			return MissionList.Run1MNoPowerUp;
		case "GPGS_ACHIEVEMENT_ID_SCORE100M":
			return MissionList.Score100M;
		default:
			return MissionList.Score100M;
		}
	}
	/// <summary>
	/// Description text for each mission; NONE or any unlisted value gives "?".
	/// </summary>
	public static string getMissionInfo(MissionList mission)
	{
		switch(mission)
		{
		case MissionList.Run500:
			return "Run 500 meters";
		case MissionList.Coin100:
			return "Collect 100 coins";
		case MissionList.Score25K:
			return "Score 25000 points";
		case MissionList.Run1000:
			return "Run 1000 meters";
		case MissionList.Run500NoCoin:
			return "Collect 0 coins within 500 meters";
		case MissionList.Coin250:
			return "Collect 250 coins";
		case MissionList.Score50K:
			return "Score 50000 points";
		case MissionList.StarBonus:
			return "Fill Star Meter 3 times in a row";
		case MissionList.Run2500:
			return "Run 2500 meters";
		case MissionList.Coin500:
			return "Collect 500 coins";
		case MissionList.Resurrect:
			return "Use Resurrection 1 time";
		case MissionList.BasicPowers:
			return "Upgrade all Power Ups to level 1";
		case MissionList.Score100K:
			return "Score 100000 points";
		case MissionList.Coin750:
			return "Collect 750 coins";
		case MissionList.Ahead:
			return "Use an Ahead Power Ups";
		case MissionList.Run2500NoTrip:
			return "Run 2500 meters without tripping";
		case MissionList.Run1000NoCoin:
			return "Collect 0 coins within 1000 meters";
		case MissionList.Run5000:
			return "Run 5000 meters";
		case MissionList.Run5000NoTrip:
			return "Run 5000 meters without tripping";
		case MissionList.Score250K:
			return "Score 250000 points";
		case MissionList.Resurrect2:
			return "Use Resurrection 2 times";
		case MissionList.Coin1000:
			return "Collect 1000 coins";
		case MissionList.Score500K:
			return "Score 500000 points";
		case MissionList.FullPowers:
			return "Upgrade all Power Ups to max level";
		case MissionList.Char2:
			return "Own 2 characters";
		case MissionList.Score1M:
			return "Score 1000000 points";
		case MissionList.Coin2500:
			return "Collect 2500 coins";
		case MissionList.Char3:
			return "Own 3 characters";
		case MissionList.Run10000:
			return "Run 10000 meters";
		case MissionList.Coin5000:
			return "Collect 5000 coins";
		case MissionList.Score2M500K:
			return "Score 2500000 points";
		case MissionList.Score5M:
			return "Score 5000000 points";
		case MissionList.Run1MNoPowerUp:
			return "Run 1 mil meters without Power Ups";
		case MissionList.Score100M:
			return "Score 100000000 points";
		default:
			return "?";
		}
	}
	/// <summary>
	/// The achievement unlock and analytics run first. Next, unless GlobalSettings defers unlocking
	/// to the finish, the mission is saved. Then OnMissionUnlocked fires, the sound plays,
	/// OnMissionCompleted fires and the mission joins accomplishedThisRun. In immediate mode the
	/// reward is paid here; in deferred mode saving and reward both wait for
	/// HandleGameControllerOnGameFinishedDistance. Callers set the mission flag themselves before
	/// calling.
	/// </summary>
	void missionAccomplished(MissionList mission)
	{
		PlayGameServices.unlockAchievement(getGPGSMissionID(mission),true);
		FlurryController.LogEvent("Mission Accomplished","Type",mission.ToString());
		if(!GlobalSettings.GetInstance().unlockMissionsAtFinish)
		{
			PlayerData.setMission(mission,true);
		}
		if(OnMissionUnlocked != null)
			OnMissionUnlocked(mission);
		
		// Uses the clip loaded in Start. A second mission in the same frame restarts the clip
		// rather than layering a second copy.
		audio.Play();
		
		if(OnMissionCompleted != null)
			OnMissionCompleted(mission);
		// Added in both modes, but only deferred mode reads the list back to save and reward.
		accomplishedThisRun.Add(mission);
		if(!GlobalSettings.GetInstance().unlockMissionsAtFinish)
			getReward(mission);
	}
	#endregion

	/// <summary>
	/// Subscribed in Start and removed in removeListeners, so the mission sound follows the
	/// settings volume.
	/// </summary>
	void onSoundVolumeChanged(float v)
	{
		audio.volume=v;
	}

	/// <summary>
	/// The int argument is not used. In deferred mode this saves and rewards each mission in
	/// accomplishedThisRun in the order reached. In immediate mode missionAccomplished already did
	/// both, so doing nothing here avoids paying twice.
	/// </summary>
	void HandleGameControllerOnGameFinishedDistance (int obj)
	{
		if(GlobalSettings.GetInstance().unlockMissionsAtFinish)
		{
			foreach(MissionList m in accomplishedThisRun)
			{
				PlayerData.setMission(m,true);
				getReward(m);
			}
		}
	}	

	/// <summary>
	/// The reward comes from the scene setting, and a null result means no reward. Gems and coins
	/// are handled separately, so a reward can pay either, both or neither. With
	/// saveMissionRewardsNonProgressively on, amounts go into the current run's totals through
	/// GameController; otherwise they go straight onto the PlayerData balance. For example, a
	/// 50-coin reward with the setting off adds 50 to PlayerData.currency at once.
	/// </summary>
	void getReward(MissionList mission)
	{
		MissionReward mr = GameCharSceneSetting.GetGameCharSceneSetting().getMissionReward(mission);
		if(mr == null) return;
		if(mr.hasGems)
		{
			if(GlobalSettings.GetInstance().saveMissionRewardsNonProgressively)
			{
				GameController.GetInstance().AddCurrentGems(mr.gemQuantity);
			}
			else
			{
				PlayerData.gems+=mr.gemQuantity;
			}
		}
		if(mr.hasCoins)
		{
			if(GlobalSettings.GetInstance().saveMissionRewardsNonProgressively)
			{
				GameController.GetInstance().AddCurrentCoins(mr.coinQuantity);
			}
			else
			{
				PlayerData.currency+=mr.coinQuantity;
			}
		}
	}
}
