/*
 * Shows a popup under the first UIRoot. Create instantiates the prefab and stores the callback.
 * Start wires the background click. A click runs the callback and destroys the popup after 0.1
 * seconds.
 */
using System;
using UnityEngine;

public class FailDeckPopup : MonoBehaviour
{
    [SerializeField]
    private UIEventListener _backgroundButton;

    private Action _clickAction;

    private void Awake()
    {
        LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
    }

    private void Start()
    {
        // Init runs right after AddChild, before Start, so the callback is already stored by the
        // time a click can arrive.
        _backgroundButton.onClick = OnBackgroundButtonClick;
    }

    public static void Create(Action clickAction)
    {
        var prefab = Resources.Load<GameObject>("Prefabs/FailDeckPopup");
        var messageBox = NGUITools.AddChild(UIRoot.list[0].gameObject, prefab).GetComponent<FailDeckPopup>();

        messageBox.Init(clickAction);
    }

    private void Init(Action clickAction)
    {
        _clickAction = clickAction;
    }

    private void OnBackgroundButtonClick(GameObject go)
    {
        if (_clickAction != null)
            _clickAction();

        Destroy(gameObject, 0.1f);
    }
}
