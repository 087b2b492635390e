/// <summary>
/// Holds a store pack's title and description as localization keys, turned into localized text on
/// every read, plus three counts named by rarity.
/// </summary>
public class StorePackDescription
{
    private string _title;
    private string _description;

    public string Title
    {
        get
        {
            // Setting stores the raw key, and each get looks it up again.
            return LocalizationManager.Instance.GetLocalizedStringForKey(_title);
        }
        set
        {
            _title = value;
        }
    }

    public string Description
    {
        get
        {
            return LocalizationManager.Instance.GetLocalizedStringForKey(_description);
        }
        set
        {
            _description = value;
        }
    }

    public int CommonNumber { get; set; }
    public int UncommonNumber { get; set; }
    public int RareNumber { get; set; }
}
