/*
 * A debug button whose click does the action picked by its debugdb field: move the stamp time and
 * re-run the stamp check, reset the stamps, add coins, or reset tutorial progress.
 */
using UnityEngine;

public class dailyBonusDebug : MonoBehaviour {

    public DailyBonusController dbc;
    public GameController gameController;
    public debugdb ddb;

    private void OnClick()
    {
        if (ddb == debugdb.addDay)
        {
            // Passes a negative offset for the stamp time, then runs checkGetStamp. That starts
            // the bonus if the time is before the time manager's clock and a LastTutorial
            // preference exists.
            PlayerData.nextCollectStampTime = TimeManager.GetTargetDateTime(-88640).ToString();
            dbc.d_checkGetStamp();
        }

        else if (ddb == debugdb.resetDay)
        {
            PlayerData.numCollectedStamp = 0;
            // Clears the stamps and schedules the next one 86400 seconds ahead, the same gap as
            // addStamp.
            PlayerData.nextCollectStampTime = TimeManager.GetTargetDateTime(86400).ToString();
        }
        else if (ddb == debugdb.addCoin)
        {
            GameController.d_OnVenderPointsReceived(10000);
        }
        else if (ddb == debugdb.tutorRest)
        {
            // Raises the first-store-visit flag again and sets both tutorial progress values to
            // -1.
            PlayerData.isFirstTimeInCharStore = true;
            PlayerData.currentRoadTutorialProgress = -1;
            RoadTutorialController.LatestTutorialTriggered = -1;
        }
    }

    public enum debugdb
    {
        addDay = 0,
        resetDay = 1,
        addCoin = 2,
        tutorRest = 3,
    }
}
