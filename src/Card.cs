/*
 * Runtime card that pairs a read-only model with its own health, placement and activity state.
 * Attacks deal the strength difference to cards and full strength to other targets, and each
 * change to health or activity raises OnModelChanged.
 */
using System;
using UnityEngine;

[Serializable]
public class Card : IAttacker, IAttackable
{
    public Action OnModelChanged;

    public IReadOnlyCardModel Model { get; private set; }

    private int _placedRound = -1;
    /// <summary>
    /// Setting a round also marks the card as placed, and nothing here clears IsPlaced again.
    /// </summary>
    public int PlacedRound
    {
        get
        {
            return _placedRound;
        }
        set
        {
            IsPlaced = true;
            _placedRound = value;
        }
    }

    public bool IsPlaced { get; private set; }

    public bool IsActive { get; private set; }

    public int Health { get; private set; }

    public Card()
    {
        IsPlaced = false;
        IsActive = false;
    }

    /// <summary>
    /// Health starts from the model's value and then changes independently of it.
    /// </summary>
    public Card(IReadOnlyCardModel model)
    {
        Model = model;
        Health = Model.Health;
    }

    void IAttacker.Attack(IAttackable target)
    {
        Attack(target);
    }

    void IAttackable.TakeDamage(int damage)
    {
        TakeDamage(damage);
    }

    protected void Attack(IAttackable target)
    {
        if (target == null)
        {
            return;
        }

        int damage = 0;

        if (target is Card)
        {
            // Against another card, the damage is the attacker's strength minus the defender's;
            // for example, 5 against 3 deals 2.
            damage = Model.Strength - (target as Card).Model.Strength;
        }
        else
        {
            damage = Model.Strength;
        }

        target.TakeDamage(damage);
    }

    protected void TakeDamage(int damage)
    {
        // Health is clamped at 0 when damage exceeds it.
        Health -= damage;

        if (Health < 0)
        {
            Health = 0;
        }

        NotifyView();
    }

    public void SetActive(bool active)
    {
        IsActive = active;
        NotifyView();
    }

    public virtual void UpdateCard(int currentRound, bool notSetActive)
    {
        // && binds tighter than ||, so an unplaced card is always active. A placed card becomes
        // active once currentRound - PlacedRound + Quick reaches 1, unless notSetActive is true.
        // For example, placed in round 4 with Quick 0, it activates in round 5, while Quick 1
        // activates it in round 4.
        IsActive = IsPlaced && currentRound - PlacedRound + Model.Quick >= 1 && !notSetActive || !IsPlaced;
        NotifyView();
    }

    private void NotifyView()
    {
        if (OnModelChanged != null)
        {
            OnModelChanged();
        }
    }
}
