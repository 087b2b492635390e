/*
 * Runs the main menu screen: it wires the menu buttons to handlers and passes most choices to an
 * IMainMenuListener. Create gets the screen through UIHelper and stores the listener.
 * ShowMainMenuButtons only raises a flag; the next Update starts the staggered grow-in animation.
 * OnDisable scales every button to zero, so the next show animates them in again. The hardware
 * back handler is removed whenever a dialog or sub-screen opens and re-added from that screen's
 * close callback, so this view ignores back while it is covered.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class MainMenuView : MonoBehaviour 
{
	[SerializeField] UIEventListener _storyModeButton;
	[SerializeField] UIEventListener _multiplayerButton;
	[SerializeField] UIEventListener _cardDeckButton;
	[SerializeField] UIEventListener _storeButton;
	[SerializeField] UIEventListener _settingsButton;
	[SerializeField] UIEventListener _googlePlayButton;
	[SerializeField] UIEventListener _gameCircleButton;

	[SerializeField] UIExitGameDialog _exitDialog;
	[SerializeField] List<Sprite> _disabledSprites;
	[SerializeField] List<Sprite> _enabledSprites;


	bool _onePlayerSelected;
	IMainMenuListener _listener;
	/// <summary>
	/// Target scale for the grow-in animation. It is assigned from a Vector2, which converts to a
	/// Vector3 with z = 0, so the target is (1, 1, 0).
	/// </summary>
	Vector3 _defaultButtonsScale;
	/// <summary>
	/// Set by ShowMainMenuButtons and consumed by Update, which starts the animation at most once
	/// per request.
	/// </summary>
	bool _allowToShowButtons = false;

	UI2DSprite _background;

	/// <summary>
	/// Squared distance to the target scale below which a button counts as fully shown.
	/// </summary>
	float _threshold = 0.0001f;
	/// <summary>
	/// Fraction of the remaining distance covered each frame. From scale zero the squared distance
	/// is 2 and shrinks by 0.85² per frame, so it drops below 0.0001 after about 31 frames.
	/// </summary>
	float _delta = 0.15f;
	/// <summary>
	/// Seconds ShowAllButtons waits before the first button starts growing.
	/// </summary>
	float _delay = 1f;

	/// <summary>
	/// Paired with the removal in OnDisable, so the back handler is attached only while the menu is
	/// active.
	/// </summary>
	void OnEnable()
	{
		MainController.OnHWBackButton += OnHwBackButton;
	}

	void Start()
	{
		_defaultButtonsScale = new Vector2(1f, 1f);

		_storyModeButton.onClick = OnStoryModeButtonClick;
		_multiplayerButton.onClick = OnMultiplayerButtonClick;
		_cardDeckButton.onClick = OnDecksButtonClick;
		_settingsButton.onClick = OnSettingsButtonClick;
		_storeButton.onClick = OnStoreButtonClick;
		_googlePlayButton.onClick = OnGooglePlayButtonClick;
		// The Game Circle button shares the Google Play handler; ShowAllButtons decides which of
		// the two appears.
		_gameCircleButton.onClick = OnGooglePlayButtonClick;
	}
	

	// Update is called once per frame
	void Update () 
	{
		if (_allowToShowButtons)
		{	
			StartCoroutine(ShowAllButtons());
			// The flag is cleared in the same frame, so one ShowMainMenuButtons call starts
			// exactly one ShowAllButtons coroutine.
			_allowToShowButtons = false;
		}
	}

	void OnDisable()
	{
		MainController.OnHWBackButton -= OnHwBackButton;

		// Unity's bool conversion is false for destroyed objects, so these checks skip buttons
		// already torn down. Zero scale is the starting point for the next grow-in.
		if (_storyModeButton)
			_storyModeButton.transform.localScale = Vector3.zero;

		if (_multiplayerButton)
			_multiplayerButton.transform.localScale = Vector3.zero;

		if (_cardDeckButton)
			_cardDeckButton.transform.localScale = Vector3.zero;

		if (_settingsButton)
			_settingsButton.transform.localScale = Vector3.zero;

		if (_storeButton)
			_storeButton.transform.localScale = Vector3.zero;

		if (_gameCircleButton)
			_gameCircleButton.transform.localScale = Vector3.zero;

		if (_googlePlayButton)
			_googlePlayButton.transform.localScale = Vector3.zero;
	}

	#region Public Methods
	
	/// <summary>
	/// Gets the home screen instance from UIHelper and hands it the listener before returning it.
	/// </summary>
	public static MainMenuView Create(IMainMenuListener listener)
	{
		var prefab = UIHelper.Instance.GetScreen<MainMenuView>(PrefabName.HomeScreen);

		prefab.Init(listener);
		return prefab;
	}

	void Init(IMainMenuListener listener)
	{
		_listener = listener;

	}

	/// <summary>
	/// Only marks the request; the animation starts from Update.
	/// </summary>
	public void ShowMainMenuButtons()
	{
		_allowToShowButtons = true;
	}
	#endregion

	#region Handling input
	/// <summary>
	/// The handler removes itself first, so further back presses do not reopen the dialog while it
	/// is showing. ExitDialogResultHandler re-adds it on cancel and quits the application on OK.
	/// </summary>
	void OnHwBackButton(GameObject go)
	{
		MainController.OnHWBackButton -= OnHwBackButton;
		_exitDialog.Show(ExitDialogResultHandler);
	}

	void ExitDialogResultHandler(bool result)
	{
		if (!result)
			MainController.OnHWBackButton += OnHwBackButton;
		else
			Application.Quit();
	}



	/// <summary>
	/// The story mode screen is created before the listener hides the active screen.
	/// </summary>
	void OnStoryModeButtonClick(GameObject go)
	{
		AudioController.Instance.PlaySound("Selected");

		StoryModeView.Create(_listener,false);

		_listener.HideActiveScreen();
	}
	
	void OnMultiplayerButtonClick(GameObject go)
	{
		AudioController.Instance.PlaySound("Selected");

		_listener.PlayMultiplayer ();

	}
	
	void OnDecksButtonClick(GameObject go)
	{
		AudioController.Instance.PlaySound("Selected");

		_listener.DeckDesigner (false);
	}
	
	void OnSettingsButtonClick(GameObject go)
	{
		AudioController.Instance.PlaySound("SettingsButton");

		// The back handler is detached while settings are open; the OnSettingsClosed callback
		// re-attaches it.
		MainController.OnHWBackButton -= OnHwBackButton;

		UISettings settings = UISettings.Create(this);
		settings.OnSettingsClosed = delegate { MainController.OnHWBackButton += OnHwBackButton; };
	}

    void OnStoreButtonClick(GameObject go)
	{
		AudioController.Instance.PlaySound("Selected");

		_listener.Store();
	}


	void OnGooglePlayButtonClick(GameObject go)
	{
		AudioController.Instance.PlaySound("SettingsButton");

		// Same detach and re-attach pattern as settings, using the GPG view's OnClose callback.
		MainController.OnHWBackButton -= OnHwBackButton;
		GPGView gpgview = UIHelper.Instance.CreatePrefab<GPGView>(PrefabName.GPGScreen);
		gpgview.OnClose = delegate { MainController.OnHWBackButton += OnHwBackButton; };
	}

	void OnSettingsScreenClosedHandler() {
	}
	
	#endregion
	
	#region Private Methods

	/// <summary>
	/// Waits until the end of the frame, then anchors the background's left and right edges to the
	/// first UIRoot with relative 0 and 1 and no offset, so it spans the full root width.
	/// </summary>
	IEnumerator ResizeBackground()
	{
		yield return new WaitForEndOfFrame();

		_background = transform.FindChild("Background").GetComponent<UI2DSprite>();
		_background.leftAnchor.target = UIRoot.list[0].transform;
		_background.rightAnchor.target = UIRoot.list[0].transform;

		_background.leftAnchor.relative = 0;
		_background.rightAnchor.relative = 1;

		_background.leftAnchor.absolute = 0;
		_background.rightAnchor.absolute = 0;
		
		_background.ResetAnchors();
	}

	/// <summary>
	/// Buttons start 0.15 s apart after the initial delay. A sixth button appears only for stores
	/// other than iTunes: Game Circle on Amazon, otherwise Google Play.
	/// </summary>
	IEnumerator ShowAllButtons()
	{
		yield return new WaitForSeconds(_delay);
		StartCoroutine(ShowButtonGradually(_storyModeButton.transform, 0));
		StartCoroutine(ShowButtonGradually(_multiplayerButton.transform, 0.15f));
		StartCoroutine(ShowButtonGradually(_cardDeckButton.transform, 0.3f));
		StartCoroutine(ShowButtonGradually(_storeButton.transform, 0.45f));
		StartCoroutine(ShowButtonGradually(_settingsButton.transform, 0.6f));

		if (GameManager.Instance.StoreType != StoreType.iTunes)
		{
			StartCoroutine(ShowButtonGradually(GameManager.Instance.IsAmazon ? _gameCircleButton.transform : _googlePlayButton.transform, 0.8f));	
		}
	}

	/// <summary>
	/// The distance is measured before the loop, so a button already at its target skips the loop;
	/// the draw sound still plays. Each frame the loop lerps the button a fixed fraction of the way
	/// toward the target.
	/// </summary>
	IEnumerator ShowButtonGradually(Transform buttonTransform, float delay)
	{
		yield return new WaitForSeconds(delay);

		Vector3 deltaScale = buttonTransform.localScale - _defaultButtonsScale;
		float buttonMagnitude = deltaScale.sqrMagnitude;
		AudioController.Instance.PlaySound("DrawCard");

		while (_threshold <= buttonMagnitude)
		{
			buttonMagnitude = (buttonTransform.localScale - _defaultButtonsScale).sqrMagnitude;
			buttonTransform.localScale = Vector3.Lerp(buttonTransform.localScale, _defaultButtonsScale, _delta);
			yield return null;
		}
	}

	/// <summary>
	/// Toggles the collider, the button component and the sprite of the multiplayer, deck and store
	/// buttons together. Indexes 0 to 2 of the chosen sprite list map to those buttons in that
	/// order, so both lists need at least three entries.
	/// </summary>
	void SetButtonAccess(bool state)
	{
		List<Sprite> spriteCollection = state? _enabledSprites : _disabledSprites;

		_multiplayerButton.GetComponent<BoxCollider>().enabled = state;
		_multiplayerButton.GetComponent<UIButton>().enabled = state;
		_multiplayerButton.GetComponent<UI2DSprite>().sprite2D = spriteCollection[0];

		_cardDeckButton.GetComponent<BoxCollider>().enabled = state;
		_cardDeckButton.GetComponent<UIButton>().enabled = state;
		_cardDeckButton.GetComponent<UI2DSprite>().sprite2D = spriteCollection[1];

		_storeButton.GetComponent<BoxCollider>().enabled = state;
		_storeButton.GetComponent<UIButton>().enabled = state;
		_storeButton.GetComponent<UI2DSprite>().sprite2D = spriteCollection[2];
	}
	#endregion

}
