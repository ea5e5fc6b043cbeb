using System;
using UnityEngine;

/// <summary>
/// Reports pay-per-action milestones: when the saved number of finished games reaches one of
/// gamesForAction, OnPPACompleted is raised with that number.
/// </summary>
public class PPAController : MonoBehaviour
{
	public static event Action<string> OnPPACompleted;

	public int[] gamesForAction = { 1, 5, 10, 25, 50, 100 };
	private int _lastReported = -1;

	void Awake()
	{
		GameController.OnGameStateChanged += onGameStateChanged;
	}

	void OnDestroy()
	{
		GameController.OnGameStateChanged -= onGameStateChanged;
	}

	void onGameStateChanged(GameController.gameState oldState, GameController.gameState newState)
	{
		if (newState != GameController.gameState.gameOver) return;
		int games = PlayerData.totalGames;
		// Game over is entered again when coming back from the store; each count is reported once.
		if (games == _lastReported || Array.IndexOf(gamesForAction, games) < 0) return;
		_lastReported = games;
		if (OnPPACompleted != null)
			OnPPACompleted(games.ToString());
	}
}
