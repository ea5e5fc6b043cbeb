using System;
using UnityEngine;

public class UIBlackoutController : MonoBehaviour
{
    void Awake()
    {
        // onBlackOutFinished has no caller in this class and is presumably invoked by name.
        GameController.OnGameStarted += new Action(onGameStarted);
    }

    void OnDestroy()
    {
        GameController.OnGameStarted -= new Action(onGameStarted);
    }

    void onGameStarted()
    {
        MenuController.GetInstance().AddView(UIViewType.BlackOut);
    }

    void onBlackOutFinished()
    {
        MenuController.GetInstance().RemoveView(UIViewType.BlackOut);
    }
}
