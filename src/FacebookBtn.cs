/*
 * Handles the leaderboard login button. A click plays a generic sound, logs an analytics event,
 * and starts the leaderboard initialisation that fetches scores once a token is available.
 */
using UnityEngine;

public class FacebookBtn : MonoBehaviour {

    private AudioClip audioActivate;

	void OnEnable () {
        // Reloads the clip and volume on every enable, so sound setting changes take effect.
        audioActivate = AudioContainer.getAudioClip("generic");
        gameObject.audio.volume = PlayerData.settingsSoundVolume;
        audio.clip = audioActivate;
	}

    void OnClick() 
    {
        if (audio.clip != null)
            audio.Play();
        FlurryController.LogEvent("@ Login Facebook From Facebook Ranking List");
        FBLeaderboardController.GetInstance().init(FBLeaderboardController.AfterTokenFetchAction.GetScore);
    }
}
