/*
 * Keeps road tutorial progress in static state shared by all callers. The highest step index
 * triggered so far starts from saved player data. The trigger methods raise
 * OnRoadTutorialTriggered only for steps beyond that index. SaveTutorialsDone writes the index
 * back and resets the corner-run flag, and a corner run may show one tutorial whatever its index.
 */
using System.Collections;
using UnityEngine;
using System;

public class RoadTutorialController {
    public static event Action<int, RoadCell.cellDirection> OnRoadTutorialTriggered;
    public static int LatestTutorialTriggered;
    /// <summary>
    /// Raised to 4 at game init when stamina checks are on, so that mode needs one more step before
    /// the completion key is written.
    /// </summary>
    public static  int LastTutorialIndex = 3;

    private static bool didShowCornerTutor = false;

    static RoadTutorialController ()
    {
        LatestTutorialTriggered = PlayerData.currentRoadTutorialProgress;   
        GameController.OnGameInit += delegate {

            if(GameController.GetInstance().checkStamina)
                LastTutorialIndex = 4;

        };
    }

    public static bool TriggerTutorialIfNotShownYet(int tutorialIndex, RoadCell.cellDirection direction) {

        // Example: with progress 2, index 3 triggers and index 2 does not, but on a corner run the
        // first call triggers even for index 1.
        if((GameController.isCornerRun && !didShowCornerTutor) || (tutorialIndex > LatestTutorialTriggered)) {
            FlurryController.LogEvent("Road Tutorial Segment Reached", "segment" , tutorialIndex.ToString());

            // A corner run's lower index leaves the saved progress where it is.
            LatestTutorialTriggered = Mathf.Max(LatestTutorialTriggered, tutorialIndex);
            if (OnRoadTutorialTriggered != null) {
                OnRoadTutorialTriggered(tutorialIndex, direction);
                Debug.Log("TriggerTutorialIfNotShownYet: " + tutorialIndex);
                // Set only when a listener received the event, so with no subscribers a corner run
                // can trigger again.
                didShowCornerTutor = true;
            }
            return true;
        }

        return false;
    }

    public static IEnumerator TriggerTutorialIfNotShowYetDelayed(int tutorialIndex, RoadCell.cellDirection direction, float delay) {
        yield return new WaitForSeconds(delay);

        // Corner runs are not considered here, and the index is checked after the wait, so a step
        // triggered during the delay is not repeated.
        if(tutorialIndex > LatestTutorialTriggered) {
            FlurryController.LogEvent("Road Tutorial Segment Reached", "segment" , tutorialIndex.ToString());

            LatestTutorialTriggered = tutorialIndex;
            if (OnRoadTutorialTriggered != null) {
                OnRoadTutorialTriggered(tutorialIndex, direction);
                Debug.Log("TriggerTutorialIfNotShowYetDelayed: " + tutorialIndex);
            }
        }
    }

    public static void SaveTutorialsDone()
    {
        PlayerData.currentRoadTutorialProgress = LatestTutorialTriggered;
        // The daily bonus waits for this key: it is due only once the last step has been shown.
        if (LatestTutorialTriggered >= LastTutorialIndex)
            PlayerPrefs.SetInt("LastTutorial", LatestTutorialTriggered);
        if(GameController.isCornerRun)
            didShowCornerTutor = false;
    }

}
