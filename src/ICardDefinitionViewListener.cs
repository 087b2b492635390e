/// <summary>
/// Exposes the currently shown card as a settable int.
/// </summary>
public interface ICardDefinitionViewListener
{
    int CurrentShownCard { get; set; }
}
