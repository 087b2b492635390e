/// <summary>
/// Main menu callbacks for play modes, the deck designer, the store, hiding the active screen, and
/// getting the main controller.
/// </summary>
public interface IMainMenuListener
{
    void Play();

    void PlayMultiplayer();

    void DeckDesigner(bool isSelect);

    void Store();

    void HideActiveScreen();

    IMainController GetMainController();
}
