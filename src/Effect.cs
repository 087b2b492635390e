/*
 * Wraps one trimmed effect name and answers questions about it by string matching.
 */
using System;

public class Effect
{
    public Effect()
    {
    }

    public string EffectSelector { get; private set; }

    public static Effect EffectWithString(string someEffect)
    {
        // Only spaces and newlines are trimmed, so input made of just those yields null rather
        // than an Effect; a null argument throws.
        string newString = someEffect.Trim(new char[] { ' ', '\n' });
        if (newString.Length == 0)
        {
            return null;
        }

        Effect effect = new Effect();
        effect.EffectSelector = newString;

        return effect;
    }

    public bool IsCounterEffect
    {
        get
        {
            // This is a substring match, so "counterAndKeep" also counts as a counter effect.
            return this.EffectSelector.Contains("counter");
        }
    }

    public bool IsCounterAndKeepEffect
    {
        get
        {
            return this.EffectSelector.Equals("counterAndKeep");
        }
    }

    public bool IsDestroyEffect
    {
        get
        {
            return this.EffectSelector.Equals("destroy");
        }
    }

    public bool IsCounterCombatDamageEffect
    {
        get
        {
            return this.EffectSelector.Contains("immuneCombatDamage");
        }
    }

    public override string ToString()
    {
        return EffectSelector;
    }
}
