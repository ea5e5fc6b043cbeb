/*
 * Builds the friends leaderboard when the game enters the facebookList state. Init requests scores
 * and starts the loading label. On OnScoresGet, one row is instantiated per entry and registered
 * by user id. Thumbnails arriving later through OnThumbnailGet are then placed into the matching
 * row. Entering the start menu destroys all rows and their materials. Of the session callbacks,
 * only OnFacebookLogin() acts, by starting the loading label.
 */
using UnityEngine;
using Muneris;
using Muneris.Facebook;
using System.Collections.Generic;
using System;

public class FacebookRankingController : MonoBehaviour, IMunerisCallback, IFacebookSessionCallback
{
	public GameObject facebookLoginBtn;
	public Transform facebookBtnGenTran;
	public GameObject go_FacebookBtn;
	public UIDraggableCamera uiDragCam;
	public Material userMaterial;

    public TweenColor tc_Loading;
    public UILabel uiLabel_Loading;

	/// <summary>
	/// The list the rows were built from; its indices match _go_GenedBtn and are used to unregister
	/// ids on reset.
	/// </summary>
	private List<FBLeaderboardController.ScoreInfo> _scoreInfo = new List<FBLeaderboardController.ScoreInfo>();
	public float btnDistance = -125f;
	private List<GameObject> _go_GenedBtn = new List<GameObject>();
	/// <summary>
	/// Maps user id to the first row built for it, so later thumbnails can find their row.
	/// </summary>
	private Dictionary<string, FacebookBtnInfo> _facebookUserMap = new Dictionary<string, FacebookBtnInfo>();

    string currentPlayerBtnBgName = "UI_icon_v2";
    string friendBtnBgName = "UI_icon_v";
	
	void Awake()
	{
		addListener();		
		// Registers this object for Muneris callbacks with an empty string array.
		Muneris.Muneris.AddCallback(this, new string[0]);
	}

	void OnDestroy()
	{
		removeListener();
	}

    void Init()
	{
		// The login button is shown only while the user is not logged in.
		facebookLoginBtn.SetActiveRecursively(!MunerisController.GetInstance().IsFacebookLoggedIn());
		
		uiLabel_Loading.enabled = false;
				
		// Init Fb Facebook Friend List, if user logged in
		if (MunerisController.GetInstance().IsFacebookLoggedIn())
		{
			FBLeaderboardController.GetInstance().getScores();
			loadingLeaderBoard();
		}
		else
		{
			resetFBFDScore();
		}		
	}
	
    void addListener()
	{
		FBLeaderboardController.OnScoresGet += onScoreGet;
		FBLeaderboardController.OnThumbnailGet += onThmubnailGet;
        GameController.OnGameStateChanged += onGameStateChanged;
	}
	
	void removeListener()
	{
		FBLeaderboardController.OnScoresGet -= onScoreGet;
		FBLeaderboardController.OnThumbnailGet -= onThmubnailGet;
        GameController.OnGameStateChanged -= onGameStateChanged;
	}



    void onGameStateChanged(GameController.gameState oldState, GameController.gameState newState)
    {
        if (newState == GameController.gameState.facebookList)
        {
            Init();
        }
        else if (newState == GameController.gameState.startMenu)
        {
            resetFBFDScore();
        }
    }
	
	void onScoreGet(List<FBLeaderboardController.ScoreInfo> ls)
    {
        // Dont inform deactvte gameobject
        if (GameController.GetCurrentGameState() != GameController.gameState.facebookList)
        {
            return;
        }
        
        // Avoid Duplicate
        if (_go_GenedBtn.Count > 0)
            return;
        
        facebookLoginBtn.SetActiveRecursively(!MunerisController.GetInstance().IsFacebookLoggedIn());
        genFacebookFdScore(ls);
    }
	
	void onThmubnailGet (string id, Texture t)
	{
		placeTexture(id, t);
	}

	public void OnFacebookLogin()
	{
		loadingLeaderBoard();		
	}

	public void OnFacebookLogout()
	{
	}

	public void OnFacebookCancelLogin()
	{
	}

	public void OnFacebookSessionFail(Exception e)
	{
	}

    public void OnFacebookLogin(FacebookSessionException exception)
    {
    }

    public void OnFacebookLogout(FacebookSessionException exception)
    {
    }

    void genFacebookFdScore(List<FBLeaderboardController.ScoreInfo> ls)
	{		
		_scoreInfo = ls;
			
		for (int i=0; i < ls.Count; i++)	
		{
			_go_GenedBtn.Add((GameObject)Instantiate(go_FacebookBtn));
			_go_GenedBtn[i].transform.parent = facebookBtnGenTran;		
			// Rows stack down from the parent by btnDistance. With -125, row 2 sits at y = -250.
			_go_GenedBtn[i].transform.localPosition = new Vector3(0, i * btnDistance, 0);
            _go_GenedBtn[i].transform.localScale = new Vector3(1f, 1f, 1f);

			FacebookBtnInfo fbBtnInfo = _go_GenedBtn[i].GetComponent<FacebookBtnInfo>();
			
			UIDragCamera drag_p = _go_GenedBtn[i].GetComponent<UIDragCamera>();
			drag_p.draggableCamera = uiDragCam;
			
			fbBtnInfo.uiLabel_Score.text = ls[i].score;
			fbBtnInfo.uiLabel_UserName.text = ls[i].name;
            // Rank comes from list position, so it assumes the list arrives in rank order.
            fbBtnInfo.uiLabel_Rank.text = (i + 1).ToString();

            // Each row gets its own material copy, so setting one row's picture does not change
            // the others. resetFBFDScore destroys these copies.
            Material mat = Instantiate(userMaterial) as Material;
			fbBtnInfo.uiTexture_UserPic.material = mat;

            fbBtnInfo.uiss_BackGround.spriteName = FBLeaderboardController.GetInstance().isCurrentPlayer(ls[i].fbID) ? currentPlayerBtnBgName : friendBtnBgName;
			
			// With a duplicate id, the first row keeps the mapping and later rows with that id
			// receive no thumbnail.
			if (!_facebookUserMap.ContainsKey(ls[i].fbID))
			{
				_facebookUserMap.Add(ls[i].fbID, fbBtnInfo);
			}		
		}
	}
	
	void placeTexture(string s, Texture t)
	{
		// Thumbnails for ids with no row are dropped.
		if(_facebookUserMap.ContainsKey(s))
		{
			_facebookUserMap[s].uiTexture_UserPic.gameObject.SetActive(true);
			_facebookUserMap[s].uiTexture_UserPic.mainTexture = t;
		}
	}

    void resetFBFDScore()
    {
        // Iterates backwards so RemoveAt does not shift entries not yet visited. The same index i
        // reads _scoreInfo, which lines up because both lists came from one score list.
        for (int i = _go_GenedBtn.Count - 1; i >= 0; i--)
        {           
            Destroy(_go_GenedBtn[i].GetComponent<FacebookBtnInfo>().uiTexture_UserPic.material);
            Destroy(_go_GenedBtn[i]);
            _go_GenedBtn.RemoveAt(i);
            if (_facebookUserMap.ContainsKey(_scoreInfo[i].fbID))
            {
                _facebookUserMap.Remove(_scoreInfo[i].fbID);
            }
        }
        _scoreInfo = new List<FBLeaderboardController.ScoreInfo>();
    }
	
	public void loadingLeaderBoard()
	{
        // Does nothing when the label's object is inactive. Otherwise it shows the label in opaque
        // white and restarts its colour tween from the beginning.
        if (!uiLabel_Loading.gameObject.active)
        {
            return;
        }

        uiLabel_Loading.enabled = true;
        uiLabel_Loading.color = new Color(1f, 1f, 1f, 1f);
			
		tc_Loading.Reset();
		tc_Loading.Play(true);
	}
}
