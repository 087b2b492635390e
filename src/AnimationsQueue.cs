using System;
using System.Collections.Generic;

/// <summary>
/// Effects waiting to be played by the AnimationController, handed out in batches that play
/// together. A batch holds at most one effect for each card (or, for effects without a card, for
/// each player), so the steps of one card play one after another in the order they were added,
/// while different cards play at the same time. Unless the draw queue is ignored, a batch also
/// holds one draw into each hand at most, so the cards drawn into a hand arrive one by one. When
/// nothing is left to hand out, the finish actions run, once.
/// </summary>
public class AnimationsQueue
{
    private readonly List<AnimationEffect> _effects = new List<AnimationEffect>();

    /// <summary>
    /// The batch handed out last, which may still be playing.
    /// </summary>
    private readonly List<AnimationEffect> _playingEffects = new List<AnimationEffect>();

    private readonly List<Action> _finishQueueActions = new List<Action>();

    public void AddEffect(AnimationEffect effect)
    {
        _effects.Add(effect);
    }

    public void AddFinishQueueAction(Action action)
    {
        _finishQueueActions.Add(action);
    }

    /// <summary>
    /// True when an effect of that type for the card waits in the queue or is in the batch playing.
    /// </summary>
    public bool HasAnimationForCard(AnimationType animationType, GameCard card)
    {
        return ContainsEffect(_effects, animationType, card) || ContainsEffect(_playingEffects, animationType, card);
    }

    /// <summary>
    /// The next batch; an empty list when the queue has ended. The finish actions run before an
    /// empty list is given, and if they queue new effects, those make the next batch instead.
    /// </summary>
    public List<AnimationEffect> GetAnimationsForPlay(bool ignoreDrawQueue)
    {
        List<AnimationEffect> batch = NextBatch(ignoreDrawQueue);
        if (batch.Count == 0 && _finishQueueActions.Count > 0)
        {
            var finishActions = new List<Action>(_finishQueueActions);
            _finishQueueActions.Clear();
            foreach (Action action in finishActions)
            {
                action();
            }

            batch = NextBatch(ignoreDrawQueue);
        }

        return batch;
    }

    private List<AnimationEffect> NextBatch(bool ignoreDrawQueue)
    {
        _playingEffects.Clear();

        var busyTargets = new List<object>();
        var drawingHands = new List<GameCardContainer>();
        foreach (AnimationEffect effect in _effects)
        {
            object target = effect.VictimOfAnimation != null ? (object)effect.VictimOfAnimation : effect.TargetPlayer;
            bool isTargetFree = target == null || !busyTargets.Contains(target);
            // The target is marked busy even when its effect has to wait, so its later effects wait
            // too and keep their order.
            if (target != null)
            {
                busyTargets.Add(target);
            }

            if (!isTargetFree)
            {
                continue;
            }

            if (effect.TypeOfAnimation == AnimationType.AnimateToHand && !ignoreDrawQueue)
            {
                if (drawingHands.Contains(effect.MoveTo))
                {
                    continue;
                }

                drawingHands.Add(effect.MoveTo);
            }

            _playingEffects.Add(effect);
        }

        foreach (AnimationEffect effect in _playingEffects)
        {
            _effects.Remove(effect);
        }

        return new List<AnimationEffect>(_playingEffects);
    }

    private static bool ContainsEffect(List<AnimationEffect> effects, AnimationType animationType, GameCard card)
    {
        foreach (AnimationEffect effect in effects)
        {
            if (effect.VictimOfAnimation == card && effect.TypeOfAnimation == animationType)
            {
                return true;
            }
        }

        return false;
    }
}
