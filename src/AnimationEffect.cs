using System;

/// <summary>
/// One step the battle shows: a card moving between containers, an effect played on a card or on a
/// player, a thrust, a reveal. The game change that the step stands for (damage, life, stats, a
/// cast) is made in AnimationCompleteAction, which the AnimationController runs once the step has
/// played, so every effect handed to it must come to its end.
/// </summary>
public class AnimationEffect
{
    public AnimationType TypeOfAnimation { get; set; }

    /// <summary>
    /// The card the step is shown on; null for steps shown on a player.
    /// </summary>
    public GameCard VictimOfAnimation { get; set; }

    public GamePlayer TargetPlayer { get; set; }

    public GameCardContainer MoveFrom { get; set; }

    public GameCardContainer MoveTo { get; set; }

    /// <summary>
    /// The place in the hand a card moving to the hand takes.
    /// </summary>
    public int IndexInHand { get; set; }

    /// <summary>
    /// Name of the sprite animation (and its sound) played on the card or player.
    /// </summary>
    public string AnimationName { get; set; }

    /// <summary>
    /// Texts shown over the card or player for a health or strength change, such as "-3".
    /// </summary>
    public string HealthChange { get; set; }

    public string StrengthChange { get; set; }

    public Action AnimationCompleteAction { get; set; }

    public override string ToString()
    {
        return string.Format("Type: {0}, card: {1}, player: {2}, from: {3}, to: {4}, name: {5}, health: {6}, strength: {7}",
            TypeOfAnimation, VictimOfAnimation, TargetPlayer, MoveFrom, MoveTo, AnimationName, HealthChange, StrengthChange);
    }
}
