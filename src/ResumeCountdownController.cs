/*
 * Counts down on the continue prompt. OnEnable arms the countdown from startSeconds when the game
 * is asking to continue, and Update ticks the label once per whole second with a sound. Reaching
 * zero sends the game to the mission report and raises GameOver. Each tap takes a second off.
 */
using UnityEngine;

public class ResumeCountdownController : MonoBehaviour {

	public UITweener[] countDownTweens;	
	public UILabel countDownLabel;
	public int startSeconds;
	
	private int currentSeconds;
	private float currentDelta;
    public string sfx = "ui_on_off_items";

    bool countDownActive = true;
	
	void Awake () 
    {
	}
    void OnDestroy()
    {
        
    }
	// Update is called once per frame
	void Update () 
    {
		if(countDownActive) {
			currentDelta -= Time.deltaTime;
			if (currentDelta < 0)
            {
                GameController.GetInstance().toMissionReport();
                GameController.GetInstance().guiEvent(GuiEvents.GuiEventType.GameOver);
                countDownActive = false;
            }
			else if ((int)(currentDelta + 1) < currentSeconds) 
            {
                // With startSeconds 5, currentDelta starts at 4.999, and (int)(currentDelta + 1)
                // stays 5 until currentDelta falls below 4, when the label shows 4.
                currentSeconds = (int)(currentDelta + 1);
				countDownLabel.text = currentSeconds.ToString();
                AudioController.GetInstance().uiAudio.PlayOneShot(AudioContainer.getAudioClip(sfx));
			}
		} 
	}
    void OnEnable()
    {
        countDownActive = true;
        if (GameController.GetInstance().currentGameState == GameController.gameState.askForContinue)
        {
            countDownLabel.gameObject.SetActive(true);
            currentDelta = (float)startSeconds - 0.001f;
            currentSeconds = startSeconds;
            countDownActive = true;

            countDownLabel.text = currentSeconds.ToString();

            AudioController.GetInstance().uiAudio.PlayOneShot(AudioContainer.getAudioClip(sfx));
        }
    }

    public void OnClick()
    {
        currentDelta--;
    }
}
