/*
 * Shows a one-off text popup. Create loads the prefab from Resources, adds it under the first
 * UIRoot, and stores the message and optional callback. Clicking the background runs the callback
 * and then destroys the popup.
 */
using UnityEngine;
using System;

public class MessagePopup : MonoBehaviour
{
    [SerializeField] private UILabel _messageLabel;
    [SerializeField] private UIEventListener _backgroundButton;

    private Action _clickAction;
    
    private void Awake()
	{
		LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
	}

    private void Start()
    {
        _backgroundButton.onClick = OnBackgroundButtonClick;
    }

    public static void Create(string message, Action clickAction = null)
    {
        var go = Resources.Load<GameObject>("Prefabs/MessagePopup");
        var msgPopup = NGUITools.AddChild(UIRoot.list[0].gameObject, go).GetComponent<MessagePopup>();
        msgPopup.Init(message, clickAction);
    }

    private void Init(string message, Action clickAction)
    {
        _messageLabel.text = message;
        _clickAction = clickAction;
    }

    private void OnBackgroundButtonClick(GameObject go)
    {
        if (_clickAction != null)
        {
            _clickAction();
        }

        // The popup is destroyed 0.1 seconds after the callback has run.
        Destroy(gameObject, 0.1f);
    }
}
