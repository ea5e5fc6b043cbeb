/*
 * Turns arrow keys, mouse presses and one tracked touch into swipe and tap actions sent through
 * the static InputEvent. Awake registers the instance and subscribes to game events; each
 * OnPrepareRun calls init, which recomputes the pixel scale, sensitivity and blocked rectangle the
 * swipe thresholds rely on. Update follows one finger from its start point and fires once its
 * travel passes a threshold, then drops it. On-screen buttons reach the same event through
 * pressedBtn.
 */
using UnityEngine;

public class InputController : MonoBehaviour {
	
	public enum inputAction
	{
		swipeUp=0,
		swipeDown=1,
		swipeLeft=2,
		swipeRight=3,
		tap=4
	}
	
	public delegate void InputEventHandler( inputAction action);
	/// <summary>
	/// Static, so listeners need no instance; raiseEvent skips the call when nobody has subscribed.
	/// </summary>
	public static InputEventHandler InputEvent;

	public bool initialized = false;
	private bool _isEnabledForNewInput = true;
	
	private static InputController _instance = null;
	
	public float yInputBias = 1.2f;
	
	/// <summary>
	/// -1 means no finger is tracked; a swipe or a release sets it back to -1.
	/// </summary>
	private int    _currentFingerId = -1;
	
	public float swipeTolerance = 0.004f;
	private float _sensitivity;
	
	private bool _startTouchCount = false;
	
	private UnityEngine.Vector3 _v_startPosition;
	private float dpc;							// DPI return cm

	private UnityEngine.Vector3 _lastTouchPosition;
		
	public float moveCmToActive = 0.3f;
	
	public bool checkInvalidBounds = false;
	public Transform TLInvalid;
	public Transform BRInvalid;
	private Rect _invalidRect;

	// gamePad in Title Screen
	public GameObject go_gamePad;

	public static InputController GetInstance() {

		if ( _instance == null ) {
			Debug.LogError ("InputController uninitialized");
		}
		return _instance;	
	}

	// basic initialization 함수.
	public void init() {
	   
		_sensitivity = PlayerData.settingsSensitivity;

		Debug.Log ("Screen heigth: " + Screen.height + "        " + Screen.dpi);
		// With no reported DPI, dpc is a twentieth of the screen width, e.g. 1080 / 20 = 54 px;
		// with 320 DPI it is 320 / 2.2 ≈ 145.5 px.
		if(Screen.dpi == 0) {
			dpc			= (float)Screen.width / 20;
		}
		else {
			dpc			= (float)Screen.dpi / 2.2f;
		}

		swipeTolerance = 0.007f;

		Debug.Log ("DPI: " + dpc + "          SwipeTolerance: " + swipeTolerance);
		
		if (checkInvalidBounds ) {
			Vector3 v_sp = Camera.main.WorldToScreenPoint ( TLInvalid.position );
			Vector3 v_ep = Camera.main.WorldToScreenPoint ( BRInvalid.position );
			// Screen y grows upward, so the rectangle starts at the smaller x and y of the two markers.
			_invalidRect = new Rect( Mathf.Min (v_sp.x, v_ep.x), Mathf.Min (v_sp.y, v_ep.y), Mathf.Abs (v_sp.x - v_ep.x), Mathf.Abs( v_sp.y - v_ep.y));
			Debug.Log ("invlaid rect: " + _invalidRect);
		}
			
		_isEnabledForNewInput = true;
		_startTouchCount = false;
	}
	
	void addListeners() {
		GameController.OnGameStateChanged += onGameStateChanged;
		GameController.OnPrepareRun += onPrepareRun;
	}
	
	void removeListeners() {
		GameController.OnGameStateChanged -= onGameStateChanged;
		GameController.OnPrepareRun -= onPrepareRun;
	}
	
	void Awake() {
		_instance = this;
		addListeners();
	}
	
	void OnDestroy() {
		removeListeners();
	}
	
	Touch t = new Touch();
	
	void Update () 
	{
		if (!initialized)
		{
		    initialized = true;
		}

		// Update does nothing until the scene setting exists, and nothing in button control mode,
		// where only pressedBtn raises actions.
		if ( GameCharSceneSetting.GetGameCharSceneSetting() == null ) {
			Debug.LogError ("Robin: GameCharSceneSetting.GetGameCharSceneSetting () == null. (InputController)");

			return;
		}

		if ( GameCharSceneSetting.GetGameCharSceneSetting ().getGameCharSceneInfo ().gameControlType == GameControlType.Button ) {
			return;
		}

		// Keyboard input
		if ( Input.GetKeyDown(KeyCode.LeftArrow) )
		{
			raiseEvent(inputAction.swipeLeft); 
		}
		if ( Input.GetKeyDown(KeyCode.RightArrow) )
		{
			raiseEvent (inputAction.swipeRight);
		}
		if ( Input.GetKeyDown(KeyCode.UpArrow) )
		{
			raiseEvent (inputAction.swipeUp);
		}
		if ( Input.GetKeyDown(KeyCode.DownArrow) )
		{
			raiseEvent (inputAction.swipeDown);
		}

		if ( Input.GetMouseButtonDown(0) )
		{
         	raiseEvent(inputAction.tap);
		}
		
		// Finger input
		// First assign a fingerId if we don't have one.
		if (_currentFingerId == -1)
		{
			// Only the first touch in the list is examined; it is tracked if it has just begun
			// and, when checking is on, lies outside the blocked rectangle.
			for (int i = 0; i < Input.touchCount; ++i) 
			{
				t = Input.touches[i];
            
				if (t.phase == TouchPhase.Began) 
				{
					if ( !checkInvalidBounds || !_invalidRect.Contains ( new Vector2 (t.position.x, t.position.y )) ){
						_currentFingerId = t.fingerId;

						_v_startPosition = t.position;
						_lastTouchPosition = _v_startPosition;	// 화살표가 발사되지 않는 버그는 이 라인이 없어서 그랬는데, 고쳐졌음.
					}
				}
				break;
            }
		}
		
		if (_currentFingerId != -1)
		{
			if ( Input.touchCount > 0 ) {

				bool foundFinger = false;
				// Finds the tracked finger among current touches; if it is absent while other
				// touches exist, nothing changes this frame.
				for (int i = 0; i < Input.touchCount; ++i) 
				{

					if ( Input.touches[i].fingerId == _currentFingerId) {
						foundFinger = true;
						t = Input.touches[i];
						break;
					}
				}

				if ( foundFinger ) {
					Vector3 vec_cp = new Vector3 ( t.position.x, t.position.y, 0f);
					// Deltas are start minus current, so a finger moving left gives positive dx
					// and swipeLeft, and one moving down (screen y grows upward) gives positive dy
					// and swipeDown.
					float dx = _v_startPosition.x - vec_cp.x;
					float dy = _v_startPosition.y - vec_cp.y;
					// Threshold in pixels is dpc × moveCmToActive × (2 − sensitivity): with dpc
					// 145.5, 0.3 and sensitivity 1 it is about 43.6 px, with sensitivity 0.5 about
					// 65.5 px.
					float moveTolerance = dpc * moveCmToActive * (1.0f + (1.0f - _sensitivity));

					// A slope under tan 30° ≈ 0.577 is horizontal and needs 1.25× the threshold
					// (about 54.5 px in the first example); anything steeper, including dx of 0,
					// goes to the vertical branch.
					if ( Mathf.Abs (dy) / Mathf.Abs (dx) < Mathf.Tan ( Mathf.PI / 6 ) ) {
						if(dx > moveTolerance*1.25f) {
						   raiseEvent (inputAction.swipeLeft);
						   _currentFingerId = -1;
						}
						if (dx < -moveTolerance*1.25f) {
						   raiseEvent (inputAction.swipeRight);
						   _currentFingerId = -1;
						}
					} else {
						if(dy > moveTolerance) {
						   raiseEvent (inputAction.swipeDown);
						   _currentFingerId = -1;
						}
						if (dy < -moveTolerance) {
						   raiseEvent (inputAction.swipeUp);
						   _currentFingerId = -1;
						}
					}
					
					_lastTouchPosition = vec_cp;
				}

			} else {
				// pull up and powering -> localtion matching test
				
				Vector3 vec_cp = new Vector3 ( _lastTouchPosition.x, _lastTouchPosition.y, _lastTouchPosition.z);
				float dx = _v_startPosition.x - vec_cp.x;
				float dy = _v_startPosition.y - vec_cp.y;
				// On release the last seen position is judged against a fifth of the threshold,
				// e.g. 43.6 px becomes about 8.7 px, so short flicks still count.
				float moveTolerance = dpc * moveCmToActive * (1.0f + (1.0f  - _sensitivity)) * 0.2f;
				
				if ( Mathf.Abs (dy) / Mathf.Abs (dx) < Mathf.Tan ( Mathf.PI / 6 ) ) {
				
					if(dx > moveTolerance*1.25f) {
						raiseEvent (inputAction.swipeLeft);
						_currentFingerId = -1;
					}
					if (dx < -moveTolerance*1.25f) {
						raiseEvent (inputAction.swipeRight);
						_currentFingerId = -1;
					}
				
				}
				else {
				
					if(dy > moveTolerance) {
						raiseEvent (inputAction.swipeDown);
						_currentFingerId = -1;
					}
					if (dy < -moveTolerance) {
						raiseEvent (inputAction.swipeUp);
						_currentFingerId = -1;
					}
				
				}

				// The finger is dropped on release whether or not a swipe fired.
				_currentFingerId = -1;
			}
		}
	}
	
	void onGameStateChanged( GameController.gameState arg1, GameController.gameState arg2 )  {
		
		activeInputControlRelated();
	}
	
	void onPrepareRun() {
		init();
	}
	
	
	void raiseEvent( inputAction action) {

		if (InputEvent != null)
		{
			InputEvent(action);
		}
	}

	public void pressedBtn( InputBtnType ibt) {
		
		// Buttons are ignored in tilt mode; otherwise Up, Down, Right and Left map to the matching
		// swipe.
		if ( GameCharSceneSetting.GetGameCharSceneSetting ().getGameCharSceneInfo ().gameControlType == GameControlType.Tilt ) {
			return;
		}
		
		switch (ibt) {
		case InputBtnType.Up:
			raiseEvent (inputAction.swipeUp);
			break;
		case InputBtnType.Down:
			raiseEvent (inputAction.swipeDown);
			break;
		case InputBtnType.Right:
			raiseEvent (inputAction.swipeRight);
			break;
		case InputBtnType.Left:
			raiseEvent (inputAction.swipeLeft);
			break;
		}
	}

	void activeInputControlRelated() {

		if ( go_gamePad == null ) {

			return;
		}

		// Shows the game pad and its children only for button control; this runs on every
		// game-state change.
		go_gamePad.SetActiveRecursively ( GameCharSceneSetting.GetGameCharSceneSetting ().getGameCharSceneInfo().gameControlType == GameControlType.Button );
	}
}
