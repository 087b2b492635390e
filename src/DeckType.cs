/// <summary>
/// Deck style codes 0 to 3; DeckMax is 4, the count of styles before it.
/// </summary>
public enum DeckType
{
    DeckDefensive = 0,
    
    DeckBalanced = 1,
    
    DeckMonsterHeavy = 2,
    
    DeckMosterLight = 3,
    
    DeckMax = 4
}
