/*
 * Plain data holders for campaign battles: CampaignBattlesData keys BattleData by int, and each
 * BattleData carries text plus setups for both players. PlayerData starts with null lists and a
 * Life of -1.
 */
using System.Collections.Generic;

public class CampaignBattlesData
{
    /// <summary>
    /// Only the reference is readonly; entries can still be added and removed.
    /// </summary>
    public readonly Dictionary<int, BattleData> BattlesDic;

    public CampaignBattlesData()
    {
        BattlesDic = new Dictionary<int, BattleData>();
    }
}

public class BattleData
{
    public BattleData()
    {
    }

    public int BattleNumber { get; set; }

    public string AboutText { get; set; }

    public PlayerData OpponentData { get; set; }

    public PlayerData SelfData { get; set; }
}

public class PlayerData
{
    /// <summary>
    /// Null lists and Life -1 tell fields that were never assigned apart from an empty list or zero
    /// life.
    /// </summary>
    public PlayerData()
    {
        Deck = null;
        Hand = null;
        FrontRow = null;
        BackRow = null;
        Life = -1;
    }

    public List<string> Deck { get; set; }

    public List<string> Hand { get; set; }

    public List<string> FrontRow { get; set; }

    public List<string> BackRow { get; set; }

    public int Life { get; set; }
}
