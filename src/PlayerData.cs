/*
 * Keeps the player's persistent game state in Unity PlayerPrefs: stats, coins and gems, settings,
 * power-ups, per-character upgrades, missions, timers and referral data. Most values are stored as
 * text encrypted by TEA under the static _key. They are read back by decrypting and parsing, with
 * a fixed default when the key is absent. Per-character values append currentCharacter to their
 * key, so changing the current character switches which set is read. InitSaves must run before any
 * accessor: it sets _key and, for unversioned or version "1" saves, re-encrypts every listed key
 * from the old key to the new one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Muneris;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// Every member is static, so all callers share one set of keys and one _key; the class has no
/// instance state.
/// </summary>
public static class PlayerData
{
	#region ads related

	/// <summary>
	/// Gets the hard code ad shown count.
	/// </summary>
	/// <returns>The hard code ad shown count.</returns>
	/// <param name="adID">Ad ID.</param>
	public static int GetHardCodeAdShownCount(int adID)
	{
		// The ad id is appended to a fixed prefix, so each ad has its own counter, e.g. id 3 uses
		// "HardCodeAdShownCount3".
		string key = "HardCodeAdShownCount"+adID;
		// A missing counter is seeded with 0 before reading, so the first call creates the entry.
		// No Save is called here. Ad values are plain ints, not encrypted, and are not part of the
		// save conversion.
		if (!PlayerPrefs.HasKey(key)) {
			PlayerPrefs.SetInt(key, 0);
		}
		return PlayerPrefs.GetInt(key);
	}

	/// <summary>
	/// Reads through the getter, so a missing count starts at 0 and is stored as 1.
	/// </summary>
	public static void IncrementHardCodeAdShownCount(int adID)
	{
		string key = "HardCodeAdShownCount"+adID;
		PlayerPrefs.SetInt(key, GetHardCodeAdShownCount(adID)+1);
	}

	public static bool GetHardCodeAdWatched(int adID)
	{
		string key = "HardCodeAdWatched"+adID;
		if (!PlayerPrefs.HasKey(key)) {
			// The flag is stored as the plain text of bool.ToString, "True" or "False". A missing
			// key is seeded with "False", so the default is false.
			PlayerPrefs.SetString(key, false.ToString());
		}
		return bool.Parse(PlayerPrefs.GetString(key));
	}

	public static void SetHardCodeAdWatched(int adID, bool isSet)
	{
		string key = "HardCodeAdWatched"+adID;
		PlayerPrefs.SetString(key, isSet.ToString());
	}

	#endregion
	#region scores and stats
	/// <summary>
	/// Pattern shared by most properties below: the getter decrypts the stored string and
	/// int.Parse's it, returning 0 when the key is absent; the setter encrypts the decimal text and
	/// saves at once. If the stored text doesn't decrypt to an integer, int.Parse throws a
	/// FormatException.
	/// </summary>
	public static int highestScore
	{
		get {
			if (PlayerPrefs.HasKey ("highestScore")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("highestScore")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("highestScore", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}

	public static int highestScore_CornerRun
	{
		get {
			if (PlayerPrefs.HasKey ("highestScore_CornerRun")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("highestScore_CornerRun")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("highestScore_CornerRun", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}

	/// <summary>
	/// InitSaves sets this and highestScore to 0 right after converting an unversioned save.
	/// </summary>
	public static int pendToPostHighestScore
	{
		get {
			if (PlayerPrefs.HasKey ("pendToPostHighestScore")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("pendToPostHighestScore")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("pendToPostHighestScore", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}

	public static int longestRun
	{
		get {
			if (PlayerPrefs.HasKey ("longestRun")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("longestRun")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("longestRun", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}

	public static int lastRun
	{
		get {
			if (PlayerPrefs.HasKey ("lastRun")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("lastRun")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("lastRun", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	
	public static int mostCoins
	{
		get {
			if (PlayerPrefs.HasKey ("mostCoins")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("mostCoins")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("mostCoins", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}

	public static int totalGames
	{
		get	{
			if (PlayerPrefs.HasKey ("totalGames")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("totalGames")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("totalGames", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	
	public static int totalDistance
	{
		get	{
			if (PlayerPrefs.HasKey ("totalDistance")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("totalDistance")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("totalDistance", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}

	/// <summary>
	/// This is its own key: the currency setter never touches it, and it never feeds the coin
	/// balance.
	/// </summary>
	public static int totalCoins
	{
		get {
			if (PlayerPrefs.HasKey ("totalCoins")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("totalCoins")));
			}
			return 0;
		}

		set {
			PlayerPrefs.SetString ("totalCoins", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	#endregion

	#region coins

	/// <summary>
	/// Raised by the currency setter after saving, with the value actually stored, which may be the
	/// substituted 500.
	/// </summary>
	public static event Action<int> OnCurrencyChanged;

	/// <summary>
	/// Coins have two storage layouts. If "cCoins" is absent, the value comes from the legacy
	/// "availableCoins" key and is immediately rewritten through the setter into the checked
	/// layout. If "cCoins" exists, "aCoins" holds the encrypted amount. Its plain text must hash to
	/// "cCoins", and "cCoins" must hash to "eeset", else the getter returns 0. If neither key
	/// exists, the getter returns 0.
	/// </summary>
	public static int currency {
		get {
			int currency = 0;
			if (!PlayerPrefs.HasKey ("cCoins")) {
				if (PlayerPrefs.HasKey ("availableCoins")) {
					currency = int.Parse (Decrypt (PlayerPrefs.GetString ("availableCoins")));
					// Values above 500000000 are replaced by 500, not clamped, so a legacy
					// 600000000 reads as 500.
					if (currency > 500000000) {
						currency = 500;
					}
					// Assigning through the setter writes aCoins, cCoins and eeset and raises
					// OnCurrencyChanged, so the first read migrates the save. availableCoins stays
					// in place but is ignored once cCoins exists.
					PlayerData.currency = currency;
				}
			} else if (PlayerPrefs.HasKey ("aCoins")) {
				// Reached only when both cCoins and aCoins exist; cCoins without aCoins falls
				// through and returns 0.
				string dataString = Decrypt (PlayerPrefs.GetString ("aCoins"));
				currency = int.Parse (dataString);
				// A failed check only changes the returned value; the stored keys stay as they
				// are, so every later read also returns 0 until the setter rewrites them.
				if (!GameController.VerifyMd5Hash(dataString, PlayerPrefs.GetString("cCoins"))
					|| !GameController.VerifyMd5Hash(PlayerPrefs.GetString("cCoins"), PlayerPrefs.GetString("eeset"))) {
					currency = 0;
				}
			}
			return currency;
		}
		
		set {
			Debug.Log("set coins");
			int currency = value;
			// Same substitution as the getter: a value of 500000001 is stored and reported as 500.
			if (currency > 500000000) {
				currency = 500;
			}
			
			PlayerPrefs.SetString ("aCoins", Encrypt (currency.ToString ()));
			// The hash is taken over the same capped decimal text that was encrypted, so
			// decrypting aCoins reproduces exactly the string that cCoins was computed from.
			PlayerPrefs.SetString("cCoins", GameController.GetMd5Hash(currency.ToString()));
			// eeset is hashed from the stored cCoins string, so it has to be written after cCoins.
			PlayerPrefs.SetString("eeset", GameController.GetMd5Hash(PlayerPrefs.GetString("cCoins")));
			PlayerPrefs.Save ();

            // Listeners are invoked only if any are attached, and they receive the capped value
            // rather than the assigned one.
            if (OnCurrencyChanged != null) {
                OnCurrencyChanged(currency);
            }
		}
	}
	#endregion

	#region gems

	/// <summary>
	/// Raised by the gems setter with the capped value it stored.
	/// </summary>
	public static event Action<int> OnGemChanged;

	/// <summary>
	/// A separate counter: the gems setter never updates it.
	/// </summary>
	public static int totalGems {
		get {
			if (PlayerPrefs.HasKey ("totalGems")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("totalGems")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("totalGems", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}

	/// <summary>
	/// Same two-layout scheme as currency, on its own keys. The legacy availableGems value migrates
	/// through the setter on first read. Otherwise aGems is decrypted and checked against cGems and
	/// eeset_gem, giving 0 on a mismatch or when cGems exists without aGems.
	/// </summary>
	public static int gems {
		get {
			int currency = 0;
			if (!PlayerPrefs.HasKey ("cGems")) {
				if (PlayerPrefs.HasKey ("availableGems")) {
					currency = int.Parse (Decrypt (PlayerPrefs.GetString ("availableGems")));
					// Values above 500000000 become 500, as with coins.
					if (currency > 500000000) {
						currency = 500;
					}
					PlayerData.gems = currency;
				}
			} else if (PlayerPrefs.HasKey ("aGems")) {
				string dataString = Decrypt (PlayerPrefs.GetString ("aGems"));
				currency = int.Parse (dataString);
				if (!GameController.VerifyMd5Hash(dataString, PlayerPrefs.GetString("cGems"))
					|| !GameController.VerifyMd5Hash(PlayerPrefs.GetString("cGems"), PlayerPrefs.GetString("eeset_gem"))) {
					currency = 0;
				}
			}
			return currency;
		}
		
		set {
			int currency = value;
			if (currency > 500000000) {
				currency = 500;
			}
			
			PlayerPrefs.SetString ("aGems", Encrypt (currency.ToString ()));
			PlayerPrefs.SetString("cGems", GameController.GetMd5Hash(currency.ToString()));
			// eeset_gem is the hash of the stored cGems text, so it must follow the cGems write.
			PlayerPrefs.SetString("eeset_gem", GameController.GetMd5Hash(PlayerPrefs.GetString("cGems")));
			PlayerPrefs.Save ();
			
			if (OnGemChanged != null) {
				OnGemChanged(currency);
			}
		}
	}
	#endregion

	#region settings

	public static int highestMultiplier {
		get {
			if (PlayerPrefs.HasKey ("highestMultiplier")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("highestMultiplier")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("highestMultiplier", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	
	/// <summary>
	/// Float settings default to 1 when absent. value.ToString and float.Parse both use the current
	/// culture's number format.
	/// </summary>
	public static float settingsSensitivity {
		get {
			if (PlayerPrefs.HasKey ("settingsSensitivity")) {
				return float.Parse (Decrypt (PlayerPrefs.GetString ("settingsSensitivity")));
			}
			return 1f;
		}
		
		set {
			PlayerPrefs.SetString ("settingsSensitivity", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	
	/// <summary>
	/// Raised after the sound volume is saved, with the assigned value unchanged.
	/// </summary>
	public static event Action<float> OnSoundVolumeChanged;

	public static float settingsSoundVolume {
		get {
			if (PlayerPrefs.HasKey ("settingsSoundVolume")) {
				return float.Parse (Decrypt (PlayerPrefs.GetString ("settingsSoundVolume")));
			}
			return 1f;
		}
		
		set {
			PlayerPrefs.SetString ("settingsSoundVolume", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();

            if (OnSoundVolumeChanged != null) {
                OnSoundVolumeChanged(value);
            }
		}
	}
	
	public static float settingsMusicVolume {
		get {
			if (PlayerPrefs.HasKey ("settingsMusicVolume")) {
				return float.Parse (Decrypt (PlayerPrefs.GetString ("settingsMusicVolume")));
			}
			return 1f;
		}
		
		set {
			PlayerPrefs.SetString ("settingsMusicVolume", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	
	/// <summary>
	/// Defaults to -1 rather than 0, so a save with no tutorial progress can be told apart from a
	/// stored progress of 0.
	/// </summary>
	public static int currentRoadTutorialProgress {
		get {
			if (PlayerPrefs.HasKey ("currentRoadTutorialProgress")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("currentRoadTutorialProgress")));
			}
			return -1;
		}
		
		set {
			PlayerPrefs.SetString ("currentRoadTutorialProgress", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	#endregion
	
	#region utils

    #region main
	/// <summary>
	/// Power-up counts follow the shared encrypted int pattern, defaulting to 0.
	/// </summary>
	public static int powerupMagnet {
		get {
			if (PlayerPrefs.HasKey ("powerupMagnet")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("powerupMagnet")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("powerupMagnet", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	
	public static int powerupMegaCoin {
		get {
			if (PlayerPrefs.HasKey ("powerupMegaCoin")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("powerupMegaCoin")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("powerupMegaCoin", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	
	public static int powerupInvisibility {
		get {
			if (PlayerPrefs.HasKey ("powerupInvisibility")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("powerupInvisibility")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("powerupInvisibility", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	
	public static int powerupBoost {
		get {
			if (PlayerPrefs.HasKey ("powerupBoost")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("powerupBoost")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("powerupBoost", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	
	public static int powerupCoinValues {
		get {
			if (PlayerPrefs.HasKey ("powerupCoinValues")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("powerupCoinValues")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("powerupCoinValues", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	#endregion

	/// <summary>
	/// Raised with the new count after utilsResurrect is saved.
	/// </summary>
	public static event Action<int> OnUtilsResurrectChanged;

	public static int utilsResurrect {
		get {
			if (PlayerPrefs.HasKey ("utilsResurrect")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("utilsResurrect")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("utilsResurrect", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();

            if (OnUtilsResurrectChanged != null) {
                OnUtilsResurrectChanged(value);
            }
		}
	}
	
	/// <summary>
	/// Raised with the new count after utilsAhead1000 is saved.
	/// </summary>
	public static event Action<int> OnUtilsAhead1000Changed;

	public static int utilsAhead1000 {
		get {
			if (PlayerPrefs.HasKey ("utilsAhead1000")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("utilsAhead1000")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("utilsAhead1000", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
			
			if (OnUtilsAhead1000Changed != null) {
				OnUtilsAhead1000Changed(value);
			}
		}
	}

	/// <summary>
	/// Raised with the new count after utilsAhead2500 is saved.
	/// </summary>
	public static event Action<int> OnUtilsAhead2500Changed;

	public static int utilsAhead2500 {
		get {
			if (PlayerPrefs.HasKey ("utilsAhead2500")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("utilsAhead2500")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("utilsAhead2500", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
			
			if (OnUtilsAhead2500Changed != null) {
				OnUtilsAhead2500Changed(value);
			}
		}
	}
	#endregion

    #region player character related
    #region utils
	/// <summary>
	/// The key is "utilsHelmet_" plus currentCharacter, which is read again on every access, so the
	/// value follows whichever character is current. GetCharacterData reads the same keys for a
	/// named character.
	/// </summary>
	public static int utilsHelmet
	{
		get {
			if (PlayerPrefs.HasKey ("utilsHelmet_" + PlayerData.currentCharacter)) {
				return int.Parse(Decrypt(PlayerPrefs.GetString("utilsHelmet_" + PlayerData.currentCharacter)));
			}
			return 0;
		}
		set {
			PlayerPrefs.SetString("utilsHelmet_" + PlayerData.currentCharacter, Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static int utilsBoots
	{
		get {
			if (PlayerPrefs.HasKey ("utilsBoots_" + PlayerData.currentCharacter)) {
				return int.Parse(Decrypt(PlayerPrefs.GetString("utilsBoots_" + PlayerData.currentCharacter)));
			}
			return 0;
		}
		set {
			PlayerPrefs.SetString("utilsBoots_" + PlayerData.currentCharacter, Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static int utilsShield
	{
		get {
			if (PlayerPrefs.HasKey ("utilsShield_" + PlayerData.currentCharacter)) {
				return int.Parse(Decrypt(PlayerPrefs.GetString("utilsShield_" + PlayerData.currentCharacter)));
			}
			return 0;
		}
		set {
			PlayerPrefs.SetString("utilsShield_" + PlayerData.currentCharacter, Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}
	#endregion

	#region utils status
	/// <summary>
	/// Defaults to true, so a character with no stored flag counts as having the helmet equipped.
	/// Boots and shield below behave the same way.
	/// </summary>
	public static bool isUtilsHelmetEquipied
	{
		get {
			if (PlayerPrefs.HasKey ("isUtilsHelmetEquipied_" + PlayerData.currentCharacter)) {
				return bool.Parse(Decrypt(PlayerPrefs.GetString("isUtilsHelmetEquipied_" + PlayerData.currentCharacter)));
			}
			return true;
		}
		set {
			PlayerPrefs.SetString("isUtilsHelmetEquipied_" + PlayerData.currentCharacter, Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static bool isUtilsBootsEquipied
	{
		get {
			if (PlayerPrefs.HasKey ("isUtilsBootsEquipied_" + PlayerData.currentCharacter)) {
				return bool.Parse(Decrypt(PlayerPrefs.GetString("isUtilsBootsEquipied_" + PlayerData.currentCharacter)));
			}
			return true;
		}
		set {
			PlayerPrefs.SetString("isUtilsBootsEquipied_" + PlayerData.currentCharacter, Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static bool isUtilsShieldEquipied
	{
		get {
			if (PlayerPrefs.HasKey ("isUtilsShieldEquipied_" + PlayerData.currentCharacter)) {
				return bool.Parse(Decrypt(PlayerPrefs.GetString("isUtilsShieldEquipied_" + PlayerData.currentCharacter)));
			}
			return true;
		}
		set {
			PlayerPrefs.SetString("isUtilsShieldEquipied_" + PlayerData.currentCharacter, Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}
    #endregion
	#endregion
	
	#region char store
	/// <summary>
	/// Defaults to true until something stores false.
	/// </summary>
	public static bool isFirstTimeInCharStore {
		get {
			if (PlayerPrefs.HasKey ("isFirstTimeInCharStore")) {
				return bool.Parse (Decrypt (PlayerPrefs.GetString ("isFirstTimeInCharStore")));
			}
			return true;
		}
		
		set {
			PlayerPrefs.SetString ("isFirstTimeInCharStore", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	#endregion

	#region missions & achievements
	/// <summary>
	/// The key is the enum member's name, e.g. a member named X is stored under "X". A mission that
	/// was never set reads as false.
	/// </summary>
	public static bool getMission(MissionsController.MissionList mission) {
		string missionString = mission.ToString();
		if (!PlayerPrefs.HasKey(missionString)) {
			return false;
		}
		return bool.Parse(Decrypt(PlayerPrefs.GetString(missionString)));
	}
	
	public static void setMission(MissionsController.MissionList mission, bool value) {
		PlayerPrefs.SetString(mission.ToString(), Encrypt(value.ToString()));
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Casts each index 0..Length-1 to the enum, so it relies on the members being numbered
	/// consecutively from 0. With members 0, 1 and 2 and only member 1 set, the count is 1.
	/// </summary>
	public static int getAchievedMissionCount() {
		Array missions = Enum.GetValues(typeof(MissionsController.MissionList));
		int achievedCount = 0;
		for (int i = 0; i < missions.Length; ++i) {
			if (getMission((MissionsController.MissionList)i)) 
				++achievedCount;
		}
		return achievedCount;
	}
	
	/// <summary>
	/// Runs in three steps: push the local state, pull the remote state, then refresh the mission
	/// controller. Remote achievements therefore add to local ones but never clear a local flag.
	/// </summary>
	public static void uploadAchievements() {
		
		// upload all local achievements to server
		Array missions = Enum.GetValues(typeof(MissionsController.MissionList));
		foreach (MissionsController.MissionList mission in missions) {
			if (getMission(mission)) {
				// Each locally achieved mission is mapped to its service id and unlocked through
				// PlayGameServices.
				PlayGameServices.unlockAchievement(MissionsController.getGPGSMissionID(mission), false);
			}
		}
		
		// get remote achievements for this player
		List<GPGAchievementMetadata> remoteMissions = PlayGameServices.getAllAchievementMetadata();
		
		for (int i = 0; i < remoteMissions.Count; ++i) {
			string id = remoteMissions[i].achievementId;
			UnityEngine.Debug.Log("Tracer: " + MissionsController.getGPGSMissionFromID(id) + " " + remoteMissions[i].state);
			// Only entries whose state equals 0 are copied back as achieved; entries in any other
			// state leave the local flag as it was.
			if (remoteMissions[i].state == 0) {
				UnityEngine.Debug.Log("Tracer: state == 0");
				MissionsController.MissionList missionID = MissionsController.getGPGSMissionFromID(id);
				UnityEngine.Debug.Log("Tracer: setting mission");
				PlayerData.setMission(missionID, true);
			}
		}
		
		// Refreshes the controller from the flags just written, so it runs after both loops.
		MissionsController.GetInstance().UpdateMissionFromPlayerData();
	}
	
	/// <summary>
	/// Scans in index order and returns the first mission whose flag is false, e.g. if only member
	/// 0 is set it returns member 1. If every flag is set it returns MissionList.NONE.
	/// </summary>
	public static MissionsController.MissionList getNextMission() {
		Array missions = Enum.GetValues(typeof(MissionsController.MissionList));
		for (int i = 0; i < missions.Length; ++i) {
			if (!getMission((MissionsController.MissionList)i)) 
				return (MissionsController.MissionList)i;
		}
		return MissionsController.MissionList.NONE;
	}
	#endregion

	#region misc
	/// <summary>
	/// Time-like strings are stored as encrypted text with no parsing, in whatever format the
	/// caller writes; String.Empty means the value was never set.
	/// </summary>
	public static string lastPromotionTime {
		get {
			if (PlayerPrefs.HasKey ("lastPromotionTime")) {
				return Decrypt(PlayerPrefs.GetString ("lastPromotionTime"));
			}
			return String.Empty;
		}
		set {
			PlayerPrefs.SetString ("lastPromotionTime", Encrypt(value));
			PlayerPrefs.Save ();
		}
	}
	
	public static string lastBoughtCharTime {
		get {
			if (PlayerPrefs.HasKey ("lastBoughtCharTime")) {
				return Decrypt(PlayerPrefs.GetString ("lastBoughtCharTime"));
			}
			return String.Empty;
		}
		set {
			PlayerPrefs.SetString ("lastBoughtCharTime", Encrypt(value));
			PlayerPrefs.Save ();
		}
	}
	
	public static string firstTimeLoginDate {
		get {
			if (PlayerPrefs.HasKey ("firstTimeLoginDate")) {
				return Decrypt(PlayerPrefs.GetString ("firstTimeLoginDate"));
			}
			return String.Empty;
		}
		set {
			PlayerPrefs.SetString ("firstTimeLoginDate", Encrypt(value));
			PlayerPrefs.Save ();
		}
	}
	#endregion
	
	#region streetcats

	#region Collect stamp

	/// <summary>
	/// The key is "collectedStamp", not the property name, and the conversion list uses the same
	/// key.
	/// </summary>
	public static int numCollectedStamp {
		get {
			if (PlayerPrefs.HasKey ("collectedStamp")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("collectedStamp")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("collectedStamp", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	
	public static string nextCollectStampTime {
		get {
			if (PlayerPrefs.HasKey ("nextCollectStampTime")) {
				return Decrypt(PlayerPrefs.GetString ("nextCollectStampTime"));
			}
			return String.Empty;
		}
		set {
			PlayerPrefs.SetString ("nextCollectStampTime", Encrypt(value));
			PlayerPrefs.Save ();
		}
	}
	#endregion

	#region kills stats

	public static int numKillsBySlideFail {
		get {
			if (PlayerPrefs.HasKey ("numKillsBySlideFail")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("numKillsBySlideFail")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("numKillsBySlideFail", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}

	public static int numKillsByGap {
		get {
			if (PlayerPrefs.HasKey ("numKillsByGap")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("numKillsByGap")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("numKillsByGap", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	
	public static int numOfKillsByCrash
	{
		get {
			if (PlayerPrefs.HasKey ("numOfKillsByCrash")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("numOfKillsByCrash")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("numOfKillsByCrash", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	#endregion
	
	#region character stuffs
	/// <summary>
	/// Stored as plain text, unlike most values, and not part of the conversion. When the key is
	/// absent, the owned character from GameCharSceneSetting is returned without being stored, so
	/// each read repeats that lookup.
	/// </summary>
	public static string currentCharacter {
		get {
			if (PlayerPrefs.HasKey ("currentCharacter")) {
				return PlayerPrefs.GetString ("currentCharacter");
			}
			return GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().ownedChar;
		}
		set {
			PlayerPrefs.SetString ("currentCharacter", value);
			PlayerPrefs.Save ();
		}
	}

	/// <summary>
	/// Maintained by setCharacterUnlocked, which changes it only when a character's unlocked flag
	/// actually flips.
	/// </summary>
	public static int numCharactersUnlocked
	{
		get {
			if (PlayerPrefs.HasKey ("numCharactersUnlocked")) {
				return int.Parse(Decrypt(PlayerPrefs.GetString("numCharactersUnlocked")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("numCharactersUnlocked", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	
	/// <summary>
	/// Reads the flag that setCharacterUnlocked writes; returns false when it was never set.
	/// </summary>
	public static bool isCharacterBuyable(string character) {
		string buyableString = "isCharacterBuyable_" + character;
		if (!PlayerPrefs.HasKey(buyableString)) {
			return false;
		}
		return bool.Parse(Decrypt(PlayerPrefs.GetString(buyableString)));
	}

	/// <summary>
	/// The key is the bare character name, e.g. "panda", matching the entries convertSaveData
	/// builds from _charKeySuffixes.
	/// </summary>
	public static bool getCharacterUnlocked(string character) {
		string characterString = character;
		if (!PlayerPrefs.HasKey(characterString)) {
			return false;
		}
		return bool.Parse(Decrypt(PlayerPrefs.GetString(characterString)));
	}
	
	public static void setCharacterUnlocked(string character, bool value) {
		
		// The count is adjusted before the flag is written, because getCharacterUnlocked must
		// still see the old state. Unlocking a locked character adds 1, unlocking it again changes
		// nothing, and locking an unlocked one subtracts 1.
		if (value && !getCharacterUnlocked(character)) {
			++numCharactersUnlocked;
		}
		else if (!value && getCharacterUnlocked(character)) {
			--numCharactersUnlocked;
		}
		
		// The buyable flag and the unlocked flag are always written with the same value.
		PlayerPrefs.SetString("isCharacterBuyable_" + character.ToString(), Encrypt(value.ToString()));
		PlayerPrefs.SetString(character.ToString(), Encrypt(value.ToString()));
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// A per-character counter keyed by currentCharacter; GetNumCharacterUsed reads the same key
	/// for a named character.
	/// </summary>
	public static int numCharacterUsed
	{
		get {
			if (PlayerPrefs.HasKey ("numCharacterUsedInGame_" + PlayerData.currentCharacter)) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("numCharacterUsedInGame_" + PlayerData.currentCharacter)));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("numCharacterUsedInGame_" + PlayerData.currentCharacter, Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	
	/// <summary>
	/// Reads the three upgrade levels for the named character from the same keys that utilsHelmet,
	/// utilsBoots and utilsShield use for the current character. Each level is 0 when absent, and
	/// currentCharacter is left unchanged.
	/// </summary>
	public static CharactarData GetCharacterData(string playerCharacter)
	{
		CharactarData data = new CharactarData();
		
		data.helmetLv = PlayerPrefs.HasKey("utilsHelmet_" + playerCharacter) ? int.Parse(Decrypt(PlayerPrefs.GetString("utilsHelmet_" + playerCharacter))) : 0;
		data.bootsLv = PlayerPrefs.HasKey ("utilsBoots_" + playerCharacter) ? int.Parse(Decrypt(PlayerPrefs.GetString("utilsBoots_" + playerCharacter))) : 0;
		data.shieldLv = PlayerPrefs.HasKey ("utilsShield_" + playerCharacter) ? int.Parse(Decrypt(PlayerPrefs.GetString("utilsShield_" + playerCharacter))) : 0;
		
		return data;
	}
	
	public static int GetNumCharacterUsed(string playerCharacter)
	{
		return PlayerPrefs.HasKey("numCharacterUsedInGame_" + playerCharacter) ? int.Parse(Decrypt(PlayerPrefs.GetString("numCharacterUsedInGame_" + playerCharacter))) : 0;
	}
	#endregion
	
	#region review
	/// <summary>
	/// The time is stored as encrypted text in whatever format the caller writes; String.Empty
	/// means none has been stored.
	/// </summary>
	public static string nextReviewTime {
		
		get {
			if (PlayerPrefs.HasKey ("nextReviewTime")) {
				return Decrypt (PlayerPrefs.GetString ("nextReviewTime"));
			}
			return String.Empty;
		}
		
		set {
			PlayerPrefs.SetString ("nextReviewTime", Encrypt (value));
			PlayerPrefs.Save ();
		}
	}

	/// <summary>
	/// The key includes the app config version, so a new version reads false until it is set again.
	/// Both the getter and the setter look the version up on every access.
	/// </summary>
	public static bool isReviewed {
		
		get {
			if (PlayerPrefs.HasKey ("isReviewed_" + AppConfigController.GetCurrentAppConfig().version.ToString())) {
				return bool.Parse (Decrypt (PlayerPrefs.GetString ("isReviewed_" + AppConfigController.GetCurrentAppConfig().version.ToString())));
			}
			return false;
		}
		
		set {
			PlayerPrefs.SetString ("isReviewed_" + AppConfigController.GetCurrentAppConfig().version.ToString(), Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	#endregion

	#region referral
	public static string lastTimeCheckReferral {
		get {
			if (PlayerPrefs.HasKey ("lastTimeCheckReferral")) {
				return Decrypt (PlayerPrefs.GetString ("lastTimeCheckReferral"));
			}
			return String.Empty;
		}
		
		set {
			PlayerPrefs.SetString ("lastTimeCheckReferral", Encrypt (value));
			PlayerPrefs.Save ();
		}
	}
	
	public static string referralCode {
		get {
			if (PlayerPrefs.HasKey ("referralCode")) {
				return Decrypt (PlayerPrefs.GetString ("referralCode"));
			}
			return String.Empty;
		}
		
		set {
			PlayerPrefs.SetString ("referralCode", Encrypt (value));
			PlayerPrefs.Save ();
		}
	}
	
	public static int referredFriends {
		get {
			if (PlayerPrefs.HasKey ("referredFriends")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("referredFriends")));
			}
			return 0;
		}
		
		set {
			PlayerPrefs.SetString ("referredFriends", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	
	public static bool referralCodeEntered {
		get {
			if (PlayerPrefs.HasKey ("referralCodeEntered")) {
				return bool.Parse (Decrypt (PlayerPrefs.GetString ("referralCodeEntered")));
			}
			return false;
		}
		
		set {
			PlayerPrefs.SetString ("referralCodeEntered", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}
	#endregion

	#region referall
	public static bool referralCodeShared {
		get {
			if (PlayerPrefs.HasKey ("referralCodeShared")) {
				return bool.Parse (Decrypt (PlayerPrefs.GetString ("referralCodeShared")));
			}
			return false;
		}
		
		set {
			PlayerPrefs.SetString ("referralCodeShared", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();
		}
	}

	#endregion




	#endregion
	
	#region private methods
	
	/// <summary>
	/// _key stays null until InitSaves sets it from the device install id. Every Encrypt and
	/// Decrypt call uses whatever _key holds at that moment, so accessors must not run before
	/// InitSaves.
	/// </summary>
	static string _key = null;
	/// <summary>
	/// Used only by convertSaveData to decrypt values written under the previous scheme; InitSaves
	/// sets it before converting.
	/// </summary>
	static string _oldkey = "OLD_SAVE_KEY_PLACEHOLDER";
	
	/// <summary>
	/// Creates a new TEA instance per call and returns TEA's text output, which callers store with
	/// SetString.
	/// </summary>
	private static string Encrypt(string data) {
		TEA tea = new TEA();
		return tea.Encrypt(data, _key);
	}
	
	/// <summary>
	/// The inverse of Encrypt under the same _key; text written under a different key won't
	/// round-trip.
	/// </summary>
	private static string Decrypt(string data) {
		TEA tea = new TEA();
		return tea.Decrypt(data, _key);
	}
	#endregion

	#region public methods

    #region GPGS
	/// <summary>
	/// A plain encrypted flag that defaults to false; nothing in this class reads it.
	/// </summary>
	public static bool lastTimeHaveSentAchievement {
		get {
			if (PlayerPrefs.HasKey ("lastTimeHaveSentAchievement")) {
				return bool.Parse (Decrypt (PlayerPrefs.GetString ("lastTimeHaveSentAchievement")));
			}
			return false;
		}
		
		set {
			PlayerPrefs.SetString ("lastTimeHaveSentAchievement", Encrypt (value.ToString()));
			PlayerPrefs.Save ();
		}
	}
	#endregion

    #region energy

    public static event Action<int> OnEnergyChanged;

    /// <summary>
    /// Defaults to 5 when no energy has been stored. The setter saves first and then raises
    /// OnEnergyChanged with the assigned value.
    /// </summary>
    public static int energy {
		get {
			if (PlayerPrefs.HasKey ("energy")) {
				return int.Parse (Decrypt (PlayerPrefs.GetString ("energy")));
			}
			return 5; // default
		}
		
		set {
			PlayerPrefs.SetString ("energy", Encrypt (value.ToString ()));
			PlayerPrefs.Save ();

            if (OnEnergyChanged != null) {
                OnEnergyChanged(value);
            }
		}
	}

	/// <summary>
	/// The charge start time is encrypted text in the caller's format; String.Empty means no charge
	/// has started.
	/// </summary>
	public static string energyChargeStartTime
    {
        get {
			if (PlayerPrefs.HasKey ("energyChargeStartTime")) {
				return Decrypt (PlayerPrefs.GetString ("energyChargeStartTime"));
			}
			return String.Empty;
		}
		
		set {
			PlayerPrefs.SetString ("energyChargeStartTime", Encrypt (value));
			PlayerPrefs.Save ();
		}
    }
    #endregion
	#region corner run
	/// <summary>
	/// True only while the stored limit lies in the future. On a first read the getter stores the
	/// current time, so the answer is false.
	/// </summary>
	public static bool hasCornerRunCredit {
		get {
			return cornerRunCreditTimeLimit > DateTime.Now;
		}
	}

	/// <summary>
	/// Stored as plain DateTime text, neither encrypted nor in the conversion list; ToString and
	/// Parse both use the current culture. Neither the seeding in the getter nor the setter calls
	/// PlayerPrefs.Save.
	/// </summary>
	public static DateTime cornerRunCreditTimeLimit {
		get {
			string key = "CornerRunCreditTimeLimit";
			if (!PlayerPrefs.HasKey(key)) {
				PlayerPrefs.SetString(key, DateTime.Now.ToString());
			}
			return DateTime.Parse(PlayerPrefs.GetString(key));
		}
		set {
			PlayerPrefs.SetString("CornerRunCreditTimeLimit", value.ToString());
		}
	}
	#endregion
	
	/// <summary>
	/// Must be called before any accessor, because it sets the key that every accessor uses. A save
	/// already at "2", or at any other value, is left unconverted.
	/// </summary>
	public static void InitSaves()
    {
		// _key is set first because convertSaveData re-encrypts through Encrypt, which uses it.
		_key = Muneris.Muneris.GetDeviceId().InstallId;
		
		// No saveVersion means an unversioned save. It is converted from _oldkey's initial value,
		// and then the two score fields are zeroed. Those setters run after conversion, so they
		// encrypt under the new _key.
		if (!PlayerPrefs.HasKey("saveVersion")) {
			_oldkey = "OLD_SAVE_KEY_PLACEHOLDER";
			
			// Marking the save as version "2" means later InitSaves calls skip conversion.
			PlayerPrefs.SetString("saveVersion", "2");
			convertSaveData();

			//reset the scores, pending needs to be converted in the first place though.
			pendToPostHighestScore = 0; 
			highestScore = 0;
			
			PlayerPrefs.Save();
			
		} else if (PlayerPrefs.GetString("saveVersion") == "1") {
			// Version "1" saves were encrypted with SystemInfo.deviceUniqueIdentifier, so that
			// value becomes the old key for the conversion.
			_oldkey = SystemInfo.deviceUniqueIdentifier;
			
			PlayerPrefs.SetString("saveVersion", "2");
			convertSaveData();
		}
	}

	/// <summary>
	/// Fixed keys whose values are encrypted and re-encrypted during conversion. Keys not listed,
	/// such as cCoins, eeset and the ad counters, are left as they are.
	/// </summary>
	private static List<string> _allPrefKeys = new List<string>(new string[] {
		"highestScore", "pendToPostHighestScore", "longestRun", "lastRun", "mostCoins", "totalGames", 
		"totalDistance", "totalCoins", "aCoins", "availableCoins", "availableGems", "totalGems", 
		"aGems", "highestMultiplier", "settingsSensitivity", "settingsSoundVolume", "settingsMusicVolume",
		"currentRoadTutorialProgress", "powerupMagnet", "powerupMegaCoin", "powerupInvisibility", 
		"powerupBoost", "powerupCoinValues", "utilsResurrect", "utilsAhead1000", "utilsAhead2500", 
		"isFirstTimeInCharStore", "lastPromotionTime", "lastBoughtCharTime", "firstTimeLoginDate", 
		"collectedStamp", "nextCollectStampTime", "numKillsBySlideFail", "numKillsByGap", 
		"numOfKillsByCrash", "numCharactersUnlocked", "nextReviewTime", "lastTimeHaveSentAchievement", 
		"energy", "energyChargeStartTime", "lastTimeCheckReferral", "referralCode", "referredFriends", 
		"referralCodeEntered"
	});
	/// <summary>
	/// Character names whose per-character keys convertSaveData adds to the list. A character
	/// missing from this list keeps values that aren't converted.
	/// </summary>
	private static string[] _charKeySuffixes = new string[] {
		"penguin", "lizard", "penguin_xmas", "rabbit", "panda", "hamster", 
		"AstroBoy", "Atom2", "Atom3", "Uran"
	};


	/// <summary>
	/// Builds the full key list and then re-encrypts each stored value from _oldkey to _key.
	/// </summary>
	private static void convertSaveData() {
		TEA tea = new TEA();
		
		// Appends to the static _allPrefKeys list, so the list grows with each call. After the
		// first call saveVersion is "2", so later InitSaves calls don't reach this.
		for (int i = 0; i < _charKeySuffixes.Length; i++) {
			_allPrefKeys.Add("utilsHelmet_" + _charKeySuffixes[i]);
			_allPrefKeys.Add("utilsBoots_" + _charKeySuffixes[i]);
			_allPrefKeys.Add("utilsShield_" + _charKeySuffixes[i]);
			_allPrefKeys.Add("isUtilsHelmetEquipied_" + _charKeySuffixes[i]);
			_allPrefKeys.Add("isUtilsBootsEquipied_" + _charKeySuffixes[i]);
			_allPrefKeys.Add("isUtilsShieldEquipied_" + _charKeySuffixes[i]);
			_allPrefKeys.Add("isCharacterBuyable_" + _charKeySuffixes[i]);
			_allPrefKeys.Add(_charKeySuffixes[i]);
			_allPrefKeys.Add("numCharacterUsedInGame_" + _charKeySuffixes[i]);
		}
		
		// Adds one key per mission, named after the enum member, matching getMission's keys.
		Array missions = Enum.GetValues(typeof(MissionsController.MissionList));
		foreach (var mission in missions) {
			_allPrefKeys.Add(mission.ToString());
		}
		
		// Only the review flag for the current app version is converted.
		_allPrefKeys.Add("isReviewed_" + AppConfigController.GetCurrentAppConfig().version.ToString());
		
		for (int i = 0; i < _allPrefKeys.Count; i++) {
			// Only existing keys are rewritten. Each value is decrypted with _oldkey by the local
			// TEA and re-encrypted with _key through Encrypt. For example, a stored totalCoins
			// decrypts to its plain number text and is stored again under the install id. cCoins
			// and eeset hash that unchanged plain text, so they still verify afterwards.
			if (PlayerPrefs.HasKey(_allPrefKeys[i])) {
				PlayerPrefs.SetString (_allPrefKeys[i], Encrypt (
					tea.Decrypt(PlayerPrefs.GetString (_allPrefKeys[i]), _oldkey)));
			}
		}
		// A single Save flushes all the rewritten values.
		PlayerPrefs.Save();
	}
	#endregion
}
