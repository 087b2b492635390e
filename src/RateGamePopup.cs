/*
 * Rate-the-game popup built from a Resources prefab as a child of the first UIRoot. It holds two
 * optional callbacks and destroys itself after either button is clicked.
 */
using UnityEngine;
using System;

public class RateGamePopup : MonoBehaviour {
    [SerializeField]
    private UIEventListener _backgroundButton;
    [SerializeField]
    private UIEventListener _messageboxButton;

    private Action _clickAction;
    private Action _closeAction;

    private void Awake()
    {
		LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
    }

    private void Start()
    {
        _backgroundButton.onClick = OnBackgroundButtonClick;
        _messageboxButton.onClick = OnMessageBoxButtonClick;
    }

    /// <summary>
    /// The prefab must exist at this Resources path and carry a RateGamePopup component; callbacks
    /// are stored right after creation.
    /// </summary>
    public static void Create(Action clickAction, Action closeAction)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/RateGamePopup");
        RateGamePopup rateObject = NGUITools.AddChild(UIRoot.list[0].gameObject, prefab).GetComponent<RateGamePopup>();
        rateObject.Init(clickAction, closeAction);
    }

    private void Init(Action clickAction, Action closeAction)
    {
        _clickAction = clickAction;
        _closeAction = closeAction;
    }

    private void OnBackgroundButtonClick(GameObject go)
    {
        gameObject.SetActive(false);

        if(_closeAction != null)
        {
            _closeAction();
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Runs the click action, then goes through the background handler, so both callbacks fire in
    /// that order before the object is destroyed.
    /// </summary>
    private void OnMessageBoxButtonClick(GameObject go)
    {
        gameObject.SetActive(false);
        if(_clickAction != null)
        {
            _clickAction();
        }

        OnBackgroundButtonClick(go);
    }
}
