/*
 * Lets the player choose the interface language. Start fills one button per available language
 * with its name and an asynchronously loaded flag, then moves the selector onto the current
 * language. Clicking a button moves the selector there and sets that language. Tapping the
 * background or the hardware back button raises OnClosed and destroys the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UISelectLanguage : MonoBehaviour
{
	[SerializeField]
	private UIEventListener _backgroundButton;
	[SerializeField]
	private GameObject _languageSelector;
    [SerializeField]
	private List<UIEventListener> _languageButtons;

	public Action OnClosed;

    private void Awake()
    {
        LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
    }

    private void OnEnable()
    {
		MainController.OnHWBackButton += OnBackgroundButtonClick;
    }

	private void Start ()
    {
        // Subscribed here but removed only in the background handler, not in OnDisable.
        LocalizationManager.Instance.OnLanguageChanged += OnLanguageChanged;

        _backgroundButton.onClick = OnBackgroundButtonClick;
        
        List<LocalizationManager.ILanguageInfo> languagesList = LocalizationManager.Instance.GetLanguagesList();
		// Buttons are matched to languages by index, so the list must hold at least as many
		// buttons as there are languages; extra buttons keep their prefab active state.
		for (int index = 0; index < languagesList.Count; index++)
        {
			NGUITools.SetActive(_languageButtons[index].gameObject, true);
            // The language's Name is stored as the click parameter and read back as a
            // SystemLanguage in OnLanguageButtonClick.
            _languageButtons[index].parameter = languagesList[index].Name;
            _languageButtons[index].onClick = OnLanguageButtonClick;

			var flagSprite = _languageButtons[index].transform.FindChild("Flag").GetComponent<UI2DSprite>();
            DownloadAssetsController.Instance.LoadSpriteAsync(LocalizationManager.Instance.GetPathToFlagForLanguage(languagesList[index].Name), (sprite) =>
                {
                    // The flag is set whenever the download callback runs, after Start has
                    // returned.
                    flagSprite.sprite2D = sprite;
                });

			var title = _languageButtons[index].transform.FindChild("LangName").GetComponent<UILabel>();
			title.text = languagesList[index].DisplayName;

            if (languagesList[index].Name == LocalizationManager.Instance.CurrentLanguage)
            {
                // The button position is read at the end of the frame rather than immediately in
                // Start.
                StartCoroutine(MoveSelectorToCurrentLanguage(_languageButtons[index].transform));
            }
        }
	}

	private void OnDisable ()
    {
        MainController.OnHWBackButton -= OnBackgroundButtonClick;
	}
    
    public static UISelectLanguage Create()
    {
        return UIHelper.Instance.CreatePrefab<UISelectLanguage>(PrefabName.LanguageSelectPopup);
    }
    
    private void OnLanguageChanged()
    {
        
    }
    
	private void OnLanguageButtonClick(GameObject go)
    {
		var buttonListener = go.GetComponent<UIEventListener>();
		var languageType = (SystemLanguage)buttonListener.parameter;
 
		_languageSelector.transform.localPosition = buttonListener.transform.localPosition;
        LocalizationManager.Instance.SetLanguage(languageType);
	}

	private void OnBackgroundButtonClick(GameObject go)
    {
        if (OnClosed != null)
        {
			OnClosed();
        }
        
        LocalizationManager.Instance.OnLanguageChanged -= OnLanguageChanged;
        NGUITools.Destroy(gameObject);
	}

    private IEnumerator MoveSelectorToCurrentLanguage(Transform langButton)
    {
        yield return new WaitForEndOfFrame();
        _languageSelector.transform.localPosition = langButton.localPosition;
    }
}
