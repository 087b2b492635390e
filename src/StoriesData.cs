/*
 * Holds the story list and reads campaign and battle data from it by position.
 */
using System.Collections.Generic;

public class StoriesData
{
    public List<StoryData> Stories;

    public StoriesData()
    {
        Stories = new List<StoryData>();
    }

    public int GetCampaignsCount(int storyId)
    {
        // Story and campaign ids are list indexes, so an id outside a list's range throws instead
        // of returning a default.
        return Stories[storyId].CampaignsDatas.Count;
    }

    public int GetBattlesCount(int storyId, int campaignId)
    {
        return Stories[storyId].CampaignsDatas[campaignId].MissionsList.Count;
    }

    public CampaignData GetCampaignData(int storyId, int campaignId)
    {
        return Stories[storyId].CampaignsDatas[campaignId];
    }

    public string GetCampaignKey(int storyId, int campaignId)
    {
        return Stories[storyId].CampaignsDatas[campaignId].CampaignKey;
    }

    public BattleData GetBattleData(int storyId, string campaignKey, int battleId)
    {
        // Battles are found through the campaign key rather than through the campaign's position.
        return Stories[storyId].BattlesData[campaignKey].BattlesDic[battleId];
    }
}
