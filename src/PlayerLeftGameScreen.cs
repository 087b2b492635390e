/*
 * Popup telling the player the opponent has left, built through Create with a callback to run
 * after closing. It closes on its button, on the hardware back button, or by itself after five
 * seconds; each path goes through OnMessageButtonClick, which also closes the multiplayer battle
 * preparing screen, destroys the popup and then runs the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerLeftGameScreen : MonoBehaviour
{
    #region Variables

    [SerializeField]
    private UIWidget _background;
    [SerializeField]
    private UIEventListener _messageButton;
    
    private Action _actionAfterClose;

    #endregion

    #region Init Methods

    private void Awake()
    {
        LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
    }

    void OnEnable()
    {
        // Subscribed only while enabled and paired with OnDisable, so a destroyed popup no longer
        // answers the back button.
        MainController.OnHWBackButton += OnMessageButtonClick;
    }

    void Start()
    {
        _messageButton.onClick = OnMessageButtonClick;

        // Need call after all UILabels/UIWidgets have been calculated it's size using Awake call.
        StartCoroutine(ResizeBackground());

        // Auto-close timer; Hide stops it when the popup is closed another way.
        StartCoroutine(CloseMessageAfter(5f));
    }

    void OnDisable()
    {
        MainController.OnHWBackButton -= OnMessageButtonClick;
    }

    public static PlayerLeftGameScreen Create(Action actionAfterClose)
    {
        var screen = UIHelper.Instance.CreatePrefab<PlayerLeftGameScreen>(PrefabName.PlayerLeftGameScreen);
        screen.Init(actionAfterClose);

        return screen;
    }

    private void Init(Action actionAfterClose)
    {
        _actionAfterClose = actionAfterClose;
    }

    #endregion

    #region Action Methods

    private void OnMessageButtonClick(GameObject go)
    {
        MultiplayerManager.Instance.CloseBattlePreparingScreen();

        Hide();

        if (_actionAfterClose != null)
        {
            _actionAfterClose();
        }
    }

    #endregion

    #region Other Methods

    void Hide()
    {
        StopAllCoroutines();
        Destroy(gameObject);
    }

    // Stretch background to the bounds of the actual running device.
    IEnumerator ResizeBackground()
    {
        yield return new WaitForEndOfFrame();

        // Anchors both edges to the first UIRoot at relative 0 and 1 with no offset, so the
        // background spans the root's full width.
        _background.leftAnchor.target = UIRoot.list[0].transform;
        _background.rightAnchor.target = UIRoot.list[0].transform;
        _background.leftAnchor.relative = 0f;
        _background.rightAnchor.relative = 1f;
        _background.leftAnchor.absolute = 0;
        _background.rightAnchor.absolute = 0;
        _background.ResetAnchors();
    }

    IEnumerator CloseMessageAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        // Passes null because the handler ignores its GameObject argument.
        OnMessageButtonClick(null);
    }

    #endregion
}
