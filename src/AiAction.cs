/// <summary>
/// Holds one candidate move for the computer player: the acting card, the kind of action, the
/// player and slot it aims at, and an integer rating. The Init methods fill an empty instance in
/// place and return it for chaining. Only the activate variant also sets the slot, which it takes
/// from the card's container. A rating is worth acting on only when it is strictly above zero, and
/// ToString gives a one-line log summary.
/// </summary>
public class AiAction
{
  private const int RatingConsiderationThreshold = 0;

  public AiAction () {}

  public AiAction (GameCard card, AiActionType actionType, GamePlayer targetPlayer, GameSlot slot, int rating)
  {
    SourceCard = card;
    ActionType = actionType;
    TargetSlot = slot;
    PlayerForTarget = targetPlayer;
    Rating = rating;
  }

  public GameCard SourceCard { get; private set; }

  public AiActionType ActionType { get; private set; }

  public GameSlot TargetSlot { get; set; }

  public GamePlayer PlayerForTarget { get; set; }

  public int Rating { get; set; }

  /// <summary>
  /// The comparison is strict, so a rating of 0 is rejected and 1 is accepted.
  /// </summary>
  public bool IsGoodEnough { get { return Rating > RatingConsiderationThreshold; } }

  public AiAction InitCastActionForCard (GameCard card)
  {
    ActionType = AiActionType.Cast;
    SourceCard = card;
    PlayerForTarget = card.Player;
    return this;
  }

  public AiAction InitElusiveMoveActionForCard (GameCard card)
  {
    ActionType = AiActionType.ElusiveMove;
    SourceCard = card;
    PlayerForTarget = card.Player;
    return this;
  }

  public AiAction InitActivateActionForCard (GameCard card)
  {
    ActionType = AiActionType.Activate;
    SourceCard = card;
    PlayerForTarget = card.Player;
    // The `as` cast yields null when the card's container is not a GameSlot, which leaves the
    // action without a target slot.
    TargetSlot = card.Container as GameSlot;
    return this;
  }

  public AiAction InitActivateOnTargetActionForCard (GameCard card)
  {
    ActionType = AiActionType.ActivateOnTarget;
    SourceCard = card;
    PlayerForTarget = card.Player;
    return this;
  }

  private string DescriptionOfActionType ()
  {
    switch (ActionType) {
      case AiActionType.Cast:
        return "Cast";
      case AiActionType.ElusiveMove:
        return "Elusive";
      case AiActionType.Activate:
        return "Activate";
      case AiActionType.ActivateOnTarget:
        return "ActivateOnTarget";
      default:
        return "Unknown";
    }
  }

  public override string ToString ()
  {
    string slot = TargetSlot != null ? TargetSlot.ToString() : "null";
    return string.Format ("Action: {0}, source: {1}, target: {2}, rating: {3}", DescriptionOfActionType (), SourceCard, slot, Rating);
  }
}
