using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// One story of the story mode: its title, cut scenes, campaigns and battles. A story other than
/// the first opens once the battle named by its unlock condition is won.
/// </summary>
public class StoryData
{
    private string _storyTitle;

    public StoryData()
    {
        // Every collection is created here, so a story with no cut scenes or no unlock condition
        // still leaves callers a list to count.
        this.StoryCutScenesList = new List<CutSceneData>();
        this.UnlockCutScenesList = new List<CutSceneData>();
        this.CampaignsDatas = new List<CampaignData>();
        this.BattlesData = new Dictionary<string, CampaignBattlesData>();
    }

    public string StoryTitle
    {
        get
        {
            // Only the key is stored; each read looks it up in the current language.
            return LocalizationManager.Instance.GetLocalizedStringForKey(_storyTitle);
        }
        set { _storyTitle = value; }
    }

    public List<CutSceneData> StoryCutScenesList { get; set; }

    public List<CutSceneData> UnlockCutScenesList { get; set; }

    /// <summary>
    /// The battle that opens this story, as zero-based list positions. All three stay 0 when the
    /// story has no unlock condition, so such a story opens with the first battle of the first
    /// story.
    /// </summary>
    public int StoryToUnlock { get; private set; }

    public int CampaignToUnlock { get; private set; }

    public int BattleToUnlock { get; private set; }

    public List<CampaignData> CampaignsDatas { get; set; }

    /// <summary>
    /// Battle setups keyed by campaign key, then by one-based battle number.
    /// </summary>
    public Dictionary<string, CampaignBattlesData> BattlesData { get; set; }

    /// <summary>
    /// The condition names story, campaign and battle by the one-based numbers the campaign
    /// config uses for its keys (Story1, Campaign1, battle "1"), in that order and split by any
    /// non-digit text: "1_4_5" and "Story1Campaign4Battle5" both mean the fifth battle of the
    /// fourth campaign of the first story.
    /// </summary>
    public void SetStoryUnlock(string unlockCondition)
    {
        MatchCollection numbers = Regex.Matches(unlockCondition, "[0-9]+");
        if (numbers.Count < 3)
        {
            GameLogger.LogError("Story unlock condition needs story, campaign and battle numbers: " + unlockCondition);
            return;
        }

        StoryToUnlock = Convert.ToInt32(numbers[0].Value) - 1;
        CampaignToUnlock = Convert.ToInt32(numbers[1].Value) - 1;
        BattleToUnlock = Convert.ToInt32(numbers[2].Value) - 1;
    }
}
