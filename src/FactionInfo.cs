/*
 * Serializable record of faction settings: the level at which the faction activates, its map
 * outline, its colour and dragon, and achievement values stored as strings.
 */
using System;

[Serializable]
public class FactionInfo
{
    public FactionInfo()
    {
    }

    public int ActivatedAtLevel { get; set; }

    public string ActivatedMapOutlineFilename { get; set; }

    public Series Faction { get; set; }

    public string FactionColor { get; set; }

    public string FactionDragon { get; set; }

    public string AchievementCardCount { get; set; }

    public string AchievementPvPUpper { get; set; }

    public string AchievementPvPLower { get; set; }

    public string AchievementPvEUpper { get; set; }
}
