/*
 * Top-level controller contract that switches between the game, multiplayer, main menu, deck
 * designer and store views, and keeps level-up-on-win and tutorial-won flags through paired
 * setters and getters, along with the selected test scenario and mission lookups.
 */
using UnityEngine;

public interface IMainController
{

    TrackedBundleVersion BundleVersion { get; }

    void StartGame();

    void PrepareMultiplayerGame();

    void StartMultiplayerGame();

    void ShowMainMenu();

    void ShowDeckDesigner(bool isSelectMode);

    void ShowStore();

    void HideAllViews();

    /// <summary>
    /// showMainMenu defaults to true, so calling StopGame() with no argument passes true.
    /// </summary>
    void StopGame(bool showMainMenu = true);

    void ReloadCurrentBattle();

    void NextBattle();

    string SelectedTestScenario { get; set; }

    MainMenuController MainMenuController { get; }

    System.Action OnDeckDesignerClosed { get; set; }

    void SetLevelUpOnWinState(bool state);

    bool GetLevelUpOnWinState();

    void SetTutorialWonState(bool state);

    bool GetTutorialWonState();

    /// <summary>
    /// A mission is looked up by campaign id and battle id together.
    /// </summary>
    bool GetMissionState(int campaignId, int battleId);

    void WinCurrentGame();
}
