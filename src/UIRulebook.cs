/*
 * Shows the rulebook as a horizontally swiped row of pages sized to the game field width, with a
 * dot indicator for the centred page. Every enable resizes the pages, starts at the first page and
 * listens to the grid's centring events. Back or hardware back destroys the view and raises
 * OnClose.
 */
using System;
using UnityEngine;

public class UIRulebook : MonoBehaviour
{
	[SerializeField]
	private UIEventListener _backButton;
    [SerializeField]
	private UILabel _pagesIndicator;
    [SerializeField]
	private UIGrid _pagesGrid;
    [SerializeField]
	private UIPanel _scrollViewPanel;
    [SerializeField]
	private Transform[] _pagesTransforms;
    
    private UICenterOnChild _centerOnChild;
    private int _currentPage;

    private int _pagesCount = 4;
    /// <summary>
    /// One entry per page index, each leaving a single dot outside the [555555] colour blocks at
    /// that page's position, so the centred page's sibling index must be 0 to 3.
    /// </summary>
    private string[] _indicators = new string[]
        {
            ".[555555]...[-]",
            "[555555].[-].[555555]..[-]",
            "[555555]..[-].[555555].[-]",
            "[555555]...[-].",
        };

    public Action OnClose;

	private void Awake()
    {
        LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
	}

    private void OnEnable()
    {
        _centerOnChild = _pagesGrid.GetComponent<UICenterOnChild>();
        ResizePages();
        MainController.OnHWBackButton += OnBackButtonClick;
        _currentPage = 0;
        UpdatePage();
        _centerOnChild.onCenter = OnCenterOnPage;
    }

    private void OnCenterOnPage(GameObject centeredObject)
    {
        // Swiping updates the page from the centred child's position among its siblings.
        _currentPage = centeredObject.transform.GetSiblingIndex();
        UpdatePage();
    }
    
	private void Start ()
    {
		_backButton.onClick = OnBackButtonClick;
	}
    
    private void OnDisable()
    {
        MainController.OnHWBackButton -= OnBackButtonClick;
        _centerOnChild.onCenter = null;
    }
    
    private void ResizePages()
    {
        var pageWidth = MainController.GameFieldSize.x;

        foreach (var page in _pagesTransforms)
        {
            var page2DSprite = page.GetComponent<UI2DSprite>();
            page2DSprite.width = (int)pageWidth;
        }

        _pagesGrid.cellWidth = pageWidth;
        // Cell width matches the page width, so each page fills exactly one cell.
        _pagesGrid.repositionNow = true;
    }

    private void UpdatePage()
    {
        _pagesIndicator.text = _indicators[_currentPage];
    }
    private void Hide()
    {
        NGUITools.Destroy(gameObject);

        if (OnClose != null)
            OnClose();
    }

    private void OnBackButtonClick(GameObject go)
    {
        Hide();
    }
}
