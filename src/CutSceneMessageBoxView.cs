using UnityEngine;

/// <summary>
/// Speech box of a cut scene: the speaking character's picture and title with one line of text.
/// CutScenesManager moves it in from a side and, while the same character goes on speaking, only
/// changes MessageText.
/// </summary>
public class CutSceneMessageBoxView : MonoBehaviour
{
    private const string PathToCharacterImages = "CutScenes/{0}~ipad";

    [SerializeField]
    private UILabel _titleLabel;
    [SerializeField]
    private UILabel _messageLabel;
    [SerializeField]
    private UI2DSprite _characterSprite;

    public string MessageText
    {
        get { return _messageLabel.text; }
        set { _messageLabel.text = value; }
    }

    private void Awake()
    {
        LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
    }

    /// <summary>
    /// An empty image name leaves the picture the prefab shows.
    /// </summary>
    public void Init(string characterTitle, string text, string characterImgName)
    {
        _titleLabel.text = characterTitle;
        MessageText = text;

        if (!string.IsNullOrEmpty(characterImgName))
        {
            var sprite = Resources.Load<Sprite>(string.Format(PathToCharacterImages, characterImgName));
            if (sprite != null)
            {
                _characterSprite.sprite2D = sprite;
            }
        }
    }
}
