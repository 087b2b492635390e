/*
 * Keeps a UILabel's text set to the localized string for its key, prefixed with "@", and fetches
 * it again whenever the language changes or the key is replaced.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class LocalizeUILabel : MonoBehaviour
{
    [SerializeField]
    private string _key;
    
    private UILabel _label;
    /// <summary>
    /// False means the label still needs text: Update retries each frame until a lookup succeeds
    /// without throwing. Language changes, SetKey and disabling set it back to false.
    /// </summary>
    private bool _isTranslateReceived = false;

    private void OnEnable()
    {
        LocalizationManager.Instance.OnLanguageChanged += OnLanguageChanged;
    }
    
    private void Start()
    {
        _label = GetComponent<UILabel>();
        OnLanguageChanged();
    }

    private void Update()
    {
        // Костыль: Перевод приходит не сразу, поэтому надо постоянно проверять
        if (_isTranslateReceived == false
            && string.IsNullOrEmpty(_key) == false)
        {
            try
            {
                _label.text = LocalizationManager.Instance.GetLocalizedStringForKey("@" + _key);
                _isTranslateReceived = true;
            }
            catch{}
        }
    }

    private void OnDisable()
    {
        LocalizationManager.Instance.OnLanguageChanged -= OnLanguageChanged;
        _isTranslateReceived = false;
    }

    private void OnLanguageChanged()
    {
        _isTranslateReceived = false;
    }
    
    public void SetKey(string key)
    {
        _key = key;
        OnLanguageChanged();
    }
}
