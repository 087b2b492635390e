using System;

/// <summary>
/// The battle's random numbers. It has its own generators (not UnityEngine.Random), so two
/// multiplayer sides given the same seed draw the same numbers.
/// NextValue serves the game's choices, which both sides make in the same order. Shuffles draw
/// from one of two further generators, picked by the shuffle method: each side sets up its own
/// deck first, so the two decks are shuffled in a different order on each side, but player 1's
/// cards always use the first method and player 2's the second.
/// </summary>
public static class GameRandom
{
    private static Random _random = new Random();
    private static Random _firstShuffleRandom = new Random();
    private static Random _secondShuffleRandom = new Random();

    public static void SetSeed(int seed)
    {
        _random = new Random(seed);
        _firstShuffleRandom = new Random(seed + 1);
        _secondShuffleRandom = new Random(seed + 2);
    }

    /// <summary>
    /// A whole number from min up to, but not including, max; min itself when max is not above it.
    /// </summary>
    public static int NextValue(int min, int max)
    {
        return NextValue(_random, min, max);
    }

    public static int NextShuffleValue(bool firstMethod, int min, int max)
    {
        return NextValue(firstMethod ? _firstShuffleRandom : _secondShuffleRandom, min, max);
    }

    private static int NextValue(Random random, int min, int max)
    {
        return max > min ? random.Next(min, max) : min;
    }
}
