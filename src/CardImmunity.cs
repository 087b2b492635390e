/// <summary>
/// Immunity a card may have: none, immunity to spells, or immunity to combat.
/// </summary>
public enum CardImmunity
{
    None,
    SpellImmunity,
    CombatImmunity
}
