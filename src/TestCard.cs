/*
 * Card subclass that re-implements both interfaces by forwarding to Card's protected Attack and
 * TakeDamage, so it attacks and takes damage like Card.
 */
using System;
using UnityEngine;

[Serializable]
public class TestCard : Card, IAttacker, IAttackable
{
    public TestCard()
    {
    }

    public TestCard(int id, int strength, int health, int energyCost,int roundsForActive = 1)
    {
    }

    void IAttacker.Attack(IAttackable target)
    {
        Attack(target);
    }

    void IAttackable.TakeDamage(int damage)
    {
        TakeDamage(damage);
    }
}
