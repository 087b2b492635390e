/*
 * Walks the player through a fixed set of hint pages, one visible at a time. It closes on the back
 * button, on the hardware back event, or when Next is pressed on the last page. Closing destroys
 * the object and then raises OnClose.
 */
using System;
using UnityEngine;

public class DeckDesignerHintsView : MonoBehaviour
{
	[SerializeField]
	private UIEventListener _backButton;
	[SerializeField]
	private UIEventListener _nextButton;
    [SerializeField]
	private Transform[] _pagesTransforms;
    
    private int _currentPage;
    
    public Action OnClose;

	private void Awake()
    {
        LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
    }

    private void OnEnable()
    {
        MainController.OnHWBackButton += OnBackButtonClick;
        // Each enable restarts at the first page, but only Start calls ShowCurrentPage.
        _currentPage = 0;
    }
    
	private void Start ()
    {
		_backButton.onClick = OnBackButtonClick;
        _nextButton.onClick = OnNextButtonClick;

        ShowCurrentPage();
	}
    
    private void OnDisable()
    {
        MainController.OnHWBackButton -= OnBackButtonClick;
    }
    
    private void Hide()
    {
        NGUITools.Destroy(gameObject);

        if (OnClose != null)
            OnClose();
    }
    
    private void ShowCurrentPage()
    {
        for (int i = 0; i < _pagesTransforms.Length; i++)
            _pagesTransforms[i].gameObject.SetActive(_currentPage == i);
    }

    private void OnBackButtonClick(GameObject go)
    {
        Hide();
    }
    
    private void OnNextButtonClick(GameObject go)
    {
        _currentPage++;

        // With three pages, pressing Next on index 2 makes it 3, which fails this test, so the
        // hints close instead.
        if (_currentPage < _pagesTransforms.Length)
            ShowCurrentPage();
        else
            Hide();
    }
}
