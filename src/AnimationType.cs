/// <summary>
/// Card and player animation kinds; None is the last value, 16, so the default value 0 is
/// AnimateDestroyCard, not None.
/// </summary>
public enum AnimationType
{
    AnimateDestroyCard,
    AnimateToHand,
    AnimateToHandOpponent,
    AnimateToDeck,
    AnimateReveal,
    AnimateToBoard,
    AnimateRemove,
    AnimateCastSpell,
    AnimateToBoardOpponent,
    AnimateDiscardCard,
    AnimateHealthPlayer,
    AnimateEffectPlayer,
    AnimateEffect,
    AnimateCardThrust,
    AnimateCardReturn,
    AnimateAction,
    None
}
