/*
 * Builds a message box from a prefab in one of two modes: a confirm with apply and cancel
 * callbacks, or a single OK notice. Every button, and the hardware back button while the box is
 * enabled, goes through Hide. Hide destroys the box after 0.1 seconds and invokes OnCloseAction.
 */
using System;
using UnityEngine;

public class MessageBox : MonoBehaviour
{
    [SerializeField]
    private UIEventListener _applyButton;

    [SerializeField]
    private UIEventListener _cancelButton;

    [SerializeField]
    private UIEventListener _okButton;

    [SerializeField]
    private UILabel _applyButtonName;

    [SerializeField]
    private UILabel _cancelButtonName;

    [SerializeField]
    private UILabel _titleText;

    [SerializeField]
    private UILabel _messageText;

    /// <summary>
    /// Set by the caller after Create. Because the buttons call Hide first, this runs before the
    /// apply or cancel callback.
    /// </summary>
    public Action OnCloseAction;

    private void Awake()
    {
        LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
    }

    private void OnEnable()
    {
        // The box subscribes only while enabled, so the static event stops calling it once it is
        // disabled or destroyed.
        MainController.OnHWBackButton += OnHwBackButton;
    }

    private void OnDisable()
    {
        MainController.OnHWBackButton -= OnHwBackButton;
    }

    /// <summary>
    /// The defaults supply the button labels. A null cancelAction makes cancel simply close the
    /// box.
    /// </summary>
    public static MessageBox Create(string title, string message, Action applyAction, Action cancelAction = null, string applyButtonName = "Yes", string cancelButtonName = "Not now")
    {
        var messageBox = UIHelper.Instance.CreatePrefab<MessageBox>(PrefabName.MessageBox, null);

        messageBox.Init(title, message, applyAction, cancelAction, applyButtonName, cancelButtonName);

        return messageBox;
    }

    public static MessageBox Create(string title, string message)
    {
        var messageBox = UIHelper.Instance.CreatePrefab<MessageBox>(PrefabName.MessageBox, null);

        messageBox.Init(title, message);

        return messageBox;
    }

    private void Init(string title, string message, Action applyAction, Action cancelAction, string applyButtonName, string cancelButtonName)
    {
        _titleText.text = title;
        _messageText.text = message;


        // Each Init activates only its own buttons; the rest keep the state the prefab gives them.
        _applyButton.gameObject.SetActive(true);
        _cancelButton.gameObject.SetActive(true);
        _applyButtonName.text = applyButtonName;
        _cancelButtonName.text = cancelButtonName;

        // Destroy is delayed, so the object is still alive when applyAction runs after Hide.
        _applyButton.onClick = go => {
            Hide();

            if (applyAction != null)
                applyAction();
        };

        _cancelButton.onClick = go => {
            Hide();

            if (cancelAction != null)
                cancelAction();
        };
    }

    private void Init(string title, string message)
    {
        _titleText.text = title;
        _messageText.text = message;

        _okButton.gameObject.SetActive(true);

        _okButton.onClick = go => {
            Hide();
        };
    }

    private void Hide()
    {
        Destroy(gameObject, 0.1f);

        if (OnCloseAction != null)
            OnCloseAction();
    }

    /// <summary>
    /// The parameter hides the component's gameObject property and is ignored.
    /// </summary>
    private void OnHwBackButton(GameObject gameObject)
    {
        Hide();
    }
}
