/*
 * Switches between the main menu view and the multiplayer menu view, and forwards game, deck
 * designer and store requests to the main controller. _activeScreen holds whichever view was
 * created last. Hide only deactivates that view, and each show creates a fresh view through
 * Create.
 */
using UnityEngine;

public class MainMenuController : IMainMenuListener, IMultiplayerMenuListener
{
	private MainMenuView _mainMenuView;
	private MultiplayerMenuView _multiplayerMenuView;
	private IMainController _mainController;
	/// <summary>
	/// This class only hides this object and never destroys it; it is replaced each time a menu is
	/// shown.
	/// </summary>
	private GameObject _activeScreen;

	public MainMenuController(IMainController mainController)
    {
        _mainController = mainController;
	}



	#region MainMenu
	void IMainMenuListener.Play()
    {
        Hide ();
        _mainController.StartGame ();
	}

	void IMainMenuListener.PlayMultiplayer()
    {
        // On x86 the menu stays open and only a localized message popup appears.
        if (!MainController.Isx86)
        {
            Hide ();
            ShowMultiplayerMenu();
        }
        else
        {
            MessagePopup.Create(LocalizationManager.Instance.GetLocalizedStringForKey("@Menus.x86MultiplayerMessage.text"));
        }
	}

	void IMainMenuListener.DeckDesigner(bool isSelect)
    {
        Hide ();
        _mainController.ShowDeckDesigner (isSelect);
	}

	void IMainMenuListener.Store()
    {
        Hide ();
        _mainController.ShowStore ();
	}
    
	void IMainMenuListener.HideActiveScreen()
    {
		Hide ();
	}

	IMainController IMainMenuListener.GetMainController()
	{
		return _mainController;
	}
    #endregion



	#region MultiplayerMenu
	void IMultiplayerMenuListener.Back()
    {
        // Disconnects only when no search is running, then hides the multiplayer menu and rebuilds
        // the main menu before showing its buttons.
        if (!MultiplayerManager.Instance.IsSearchingNow)
        {
            MultiplayerManager.Instance.Disconnect();
        }

        Hide ();
        ShowMainMenu ();
		ShowMainMenuButtons ();
	}

	void IMultiplayerMenuListener.PrepareNewGame()
    {
        // Leaves the multiplayer menu shown; only StartNewGame hides it.
        _mainController.PrepareMultiplayerGame ();
	}

	void IMultiplayerMenuListener.StartNewGame()
    {
        Hide ();
        _mainController.StartMultiplayerGame ();
	}
    #endregion



	/// <summary>
	/// Show MainMenu screen
	/// </summary>
	public void Show()
    {
        ShowMainMenu ();
	}

	/// <summary>
	/// Hide MainMenu and other windows by main controller (for dialogs and etc)
	/// </summary>
	public void Hide()
    {
		if (_activeScreen != null)
        {
			_activeScreen.gameObject.SetActive (false);
		}
	}

	public void ShowButtons()
    {
		ShowMainMenuButtons ();
	}

	#region Private methods
	private void ShowMainMenu()
    {
		_mainMenuView = MainMenuView.Create (this);
		_activeScreen = _mainMenuView.gameObject;
	}

	/// <summary>
	/// Uses the view from the latest ShowMainMenu, so ShowButtons requires Show to have run first.
	/// </summary>
	private void ShowMainMenuButtons()
    {
		_mainMenuView.ShowMainMenuButtons ();
	}
    
	private void ShowMultiplayerMenu()
    {
		_multiplayerMenuView = MultiplayerMenuView.Create ();
		_multiplayerMenuView.Init (this, _mainController);
		_activeScreen = _multiplayerMenuView.gameObject;
	}
    #endregion
}
