/*
 * Shows a yes/no exit confirmation: Show stores the callback and activates the dialog. OK reports
 * true; cancel or the hardware back button reports false; then the dialog hides. The back button
 * is wired only while the dialog is enabled.
 */
using UnityEngine;
using System;

public class UIExitGameDialog : MonoBehaviour 
{
	[SerializeField] UIEventListener _okButton;
	[SerializeField] UIEventListener _cancelButton;

	Action<bool> _resultAction;

	void OnEnable()
	{
		MainController.OnHWBackButton += OnCancelButtonClick;
	}

	void Start()
	{
		_okButton.onClick = OnOkButtonClick;
		_cancelButton.onClick = OnCancelButtonClick;
	}

	void OnDisable()
	{
		MainController.OnHWBackButton -= OnCancelButtonClick;
	}

	#region Public Methods

	public void Show(Action<bool> resultAction)
	{
		_resultAction = resultAction;
		gameObject.SetActive(true);
	}
	#endregion

	#region Private Methods
	void Hide()
	{
		gameObject.SetActive(false);
	}	
	#endregion

	#region Handling input

	/// <summary>
	/// Also bound to the hardware back button. The callback set by Show must exist before either
	/// button is used.
	/// </summary>
	void OnCancelButtonClick(GameObject go)
	{
		_resultAction(false);
		Hide();
	}

	void OnOkButtonClick(GameObject go)
	{
		_resultAction(true);
		Hide();
	}
	#endregion
}
