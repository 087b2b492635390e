/*
 * Presents a small panel for the game service: leaderboards, achievements and a log-in or log-out
 * button, all routed through GameManager.Instance. Buttons start disabled in Start, and
 * CheckGameState then enables them from the sign-in state. CheckGameState runs again whenever
 * GameManager reports a connection change or a log-in attempt finishes. The hardware back button
 * and the background both close the panel and invoke OnClose.
 */
using System;
using UnityEngine;

public class GPGView : MonoBehaviour
{
    [SerializeField]
    private UIEventListener _backgroundButton;
    [SerializeField]
    private UIEventListener _leaderboardsButton;
    [SerializeField]
    private UIEventListener _achievementsButton;
    [SerializeField]
    private UIEventListener _logInOutButton;
    private UIButton _lbButt;
    private UIButton _achButt;
    private UIButton _loginoutButt;

    /// <summary>
    /// Optional callback run after the panel destroys itself.
    /// </summary>
    public Action OnClose;

    void Awake()
    {
        LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
    }

    private void OnEnable()
    {
        // Both subscriptions exist only while the panel is enabled; OnDisable removes them.
        MainController.OnHWBackButton += OnBackButtonClick;
        GameManager.Instance.OnConnectionStateChanged += OnConnectionStateChanged;
    }

    private void Start()
    {
        _backgroundButton.onClick = OnBackButtonClick;
        _leaderboardsButton.onClick = OnLeaderboardsButtonClick;
        _achievementsButton.onClick = OnAchievementsButtonClick;
        _logInOutButton.onClick = OnLogInOutButtonClick;

        _lbButt = _leaderboardsButton.GetComponent<UIButton>();
        _achButt = _achievementsButton.GetComponent<UIButton>();
        _loginoutButt = _logInOutButton.GetComponent<UIButton>();

        // All three buttons start disabled and are only enabled by CheckGameState from the current
        // state.
        _lbButt.isEnabled = false;
        _achButt.isEnabled = false;
        _loginoutButt.isEnabled = false;

        CheckGameState();
    }

    private void OnDisable()
    {
        MainController.OnHWBackButton -= OnBackButtonClick;
        GameManager.Instance.OnConnectionStateChanged -= OnConnectionStateChanged;
    }

    private void CheckGameState()
    {
        UILabel loinOutlabel = _loginoutButt.transform.FindChild("Label").GetComponent<UILabel>();
        // Signed out, the label reads log in and leaderboards and achievements are disabled;
        // signed in, it reads log out and both are enabled. The log button is disabled while a
        // game is running.
        loinOutlabel.text = (!GameManager.Instance.IsSignedIn)
                ? LocalizationManager.Instance.GetLocalizedStringForKey("@Menus.GPGScreen.LogInButton.label")
                : LocalizationManager.Instance.GetLocalizedStringForKey("@Menus.GPGScreen.LogOutButton.label");
        _lbButt.isEnabled = (GameManager.Instance.IsSignedIn) ? true : false;
        _achButt.isEnabled =  (GameManager.Instance.IsSignedIn) ? true : false;
        _loginoutButt.isEnabled = MainController.IsGameStarted ? false : true;

        // On Amazon the log button shows only while signed out, and on iTunes it is always hidden;
        // other store types leave its visibility unchanged.
        if (GameManager.Instance.StoreType == StoreType.Amazon)
        {
            NGUITools.SetActive(_logInOutButton.gameObject, !GameManager.Instance.IsSignedIn);
        }
        else if (GameManager.Instance.StoreType == StoreType.iTunes)
        {
            NGUITools.SetActive(_logInOutButton.gameObject, false);
        }
    }

    void OnConnectionStateChanged(bool status)
    {
        CheckGameState();
    }

    private void OnBackButtonClick(GameObject go)
    {
        // Destroy takes effect later in the frame, so OnClose still runs after this call.
        Destroy(gameObject);
        if (OnClose != null)
        {
            OnClose();
        }
    }

    private void OnLogInOutButtonClick(GameObject go)
    {
        AudioController.Instance.PlaySound("SettingsButton");
        // Game data is saved before the sign-in state changes.
        MainController.GameData.Save(true, false);

        if (GameManager.Instance.IsSignedIn)
        {
            GameLogger.Log("Disconnecting Game Manager");
            GameManager.Instance.Disconnect();
        }
        else
        {
            // Signing in shows the preload panel, waits one second, then runs the log-in coroutine
            // on this view. Its callback hides the panel and refreshes the buttons.
            UIHelper.Instance.ShowPreloadPanel(true);
            MainController.RunAfterSeconds(1f, () =>
            {
                StartCoroutine(MainController.LogInToGPG(false, () =>
                {
                    UIHelper.Instance.ShowPreloadPanel(false);
                    CheckGameState();
                }));
            });

        }
    }

    private void OnAchievementsButtonClick(GameObject go)
    {
        AudioController.Instance.PlaySound("SettingsButton");
        MainController.RunAfterSeconds(0.5f, () =>
        {
            GameManager.Instance.ShowAchievementsUI();
        });
    }

    private void OnLeaderboardsButtonClick(GameObject go)
    {
        AudioController.Instance.PlaySound("SettingsButton");
        MainController.RunAfterSeconds(0.5f, () =>
        {
            GameManager.Instance.ShowLeaderboardsUI();
        });
    }
}
