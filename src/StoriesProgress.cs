/*
 * Tracks battle completion and stars as a JSON tree: a root object whose StoriesProgress field is
 * an array of stories, each story an array of campaigns, and each campaign an array of battle
 * objects. Progress serializes the tree to a string and rebuilds it from one. Battle accessors pad
 * the tree from the stories config when a story or campaign is missing, and the two bulk fill
 * methods always pad first. Completion checks and star totals read only what the tree already
 * holds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoriesProgress
{
    private const string StoriesProgressKey = "StoriesProgress";
    /// <summary>
    /// Each battle holds a numeric state, where above 0 means completed because SetBattleState
    /// writes 1 or 0, and a numeric stars count.
    /// </summary>
    private const string BattleStateKey = "state";
    private const string BattleStarsKey = "stars";

    private JSONObject _progress;
    /// <summary>
    /// Looked up on every access, so it follows _progress after the Progress setter replaces the
    /// tree.
    /// </summary>
    private JSONObject _storiesProgress { get { return _progress.GetField(StoriesProgressKey); } }

    public StoriesProgress()
    {
        FillEmptyProgress();
    }

    public string Progress
    {
        get { return _progress.ToString(); }
        // Replaces the whole tree with the parsed text. Every other member reads the
        // StoriesProgress field from it.
        set { _progress = new JSONObject(value); }
    }

    private bool IsCampaignCompleted(int storyId, int campaignId)
    {
        // Out-of-range ids count as not completed rather than being indexed.
        if (storyId >= _storiesProgress.Count || campaignId >= _storiesProgress[storyId].Count)
        {
            return false;
        }

        bool isCompleted = true;
        // Stops at the first battle with state 0 or less. A campaign with no battles counts as
        // completed.
        for (int i = 0; i < _storiesProgress[storyId][campaignId].Count; i++)
        {
            JSONObject battle = _storiesProgress[storyId][campaignId][i];
            if (battle[BattleStateKey].n <= 0)
            {
                isCompleted = false;
                break;
            }
        }

        return isCompleted;
    }

    private bool IsStoryCompleted(int storyId)
    {
        if (storyId >= _storiesProgress.Count)
        {
            return false;
        }

        bool isCompleted = true;
        // A story is completed only if every campaign is. A story with no campaigns counts as
        // completed.
        for (int i = 0; i < _storiesProgress[storyId].Count; i++)
        {
            isCompleted = IsCampaignCompleted(storyId, i);
            if (!isCompleted)
            {
                break;
            }
        }

        return isCompleted;
    }

    public int GetLastStoryIdInProgress()
    {
        // Returns the first story that is not completed. For stories [done, empty, partial] the
        // result is 2. When all are completed, the last index is returned.
        for (int i = 0; i < _storiesProgress.Count; i++)
        {
            if (!IsStoryCompleted(i))
            {
                return i;
            }
        }

        return _storiesProgress.Count - 1;
    }

    public int GetLastCampaignIdInProgress(int storyId)
    {
        // An id past the end is clamped to the last story.
        if (storyId >= _storiesProgress.Count)
        {
            storyId = _storiesProgress.Count - 1;
        }

        // Same scan one level down. For campaigns [done, partial] the result is 1, and if all are
        // done the result is the last index.
        for (int i = 0; i < _storiesProgress[storyId].Count; i++)
        {
            if (!IsCampaignCompleted(storyId, i))
            {
                return i;
            }
        }

        return _storiesProgress[storyId].Count - 1;
    }

    public bool GetBattleState(int storyId, int campaignId, int battleId)
    {
        // When the story or campaign is missing, the structure is first filled from the config.
        // False is returned only if the config has no stories.
        if ((_storiesProgress[storyId] == null || _storiesProgress[storyId].Count <= campaignId) && !FillEmptyProgressUsingConfig())
        {
            return false;
        }

        JSONObject battle = _storiesProgress[storyId][campaignId][battleId];
        // State is compared as a number, so any positive value reads as completed.
        return battle[BattleStateKey].n > 0;
    }

    public void SetBattleState(int storyId, int campaignId, int battleId, bool status, int starsCount)
    {
        // Same lazy fill as GetBattleState. If the config has no stories, the write is dropped
        // without notice.
        if ((_storiesProgress[storyId] == null || _storiesProgress[storyId].Count <= campaignId) && !FillEmptyProgressUsingConfig())
        {
            return;
        }

        JSONObject battle = _storiesProgress[storyId][campaignId][battleId];
        battle.SetField(BattleStateKey, status ? 1 : 0);
        battle.SetField(BattleStarsKey, starsCount);
    }

    public int GetIndexOfFirstUncompletedBattle(int storyId, int campaignId)
    {
        int index = 0;
        // The result is 0 both when the config is empty and when every battle is completed. States
        // [1,1,0,0] give 2, and [1,1] gives 0.
        if ((_storiesProgress[storyId] == null || _storiesProgress[storyId].Count <= campaignId) && !FillEmptyProgressUsingConfig())
        {
            return index;
        }

        JSONObject campaign = _storiesProgress[storyId][campaignId];
        for (int i = 0; i < campaign.Count; i++)
        {
            if (campaign[i][BattleStateKey].n <= 0)
            {
                index = i;
                break;
            }
        }

        return index;
    }

    public int GetStarsNumberForBattle(int storyId, int campaignId, int battleId)
    {
        if ((_storiesProgress[storyId] == null || _storiesProgress[storyId].Count <= campaignId) && !FillEmptyProgressUsingConfig())
        {
            return 0;
        }

        // Stars are stored as a JSON number and truncated to int.
        return (int)_storiesProgress[storyId][campaignId][battleId][BattleStarsKey].n;
    }

    public int GetAllStars()
    {
        int starsCount = 0;
        // No config fill happens here, so only battles already in the tree are counted.
        for (int i = 0; i < _storiesProgress.Count; i++)
        {
            starsCount += GetAllStarsForStory(i);
        }

        return starsCount;
    }

    public int GetAllStarsForStory(int storyId)
    {
        int starsCount = 0;
        for (int i = 0; i < _storiesProgress[storyId].Count; i++)
        {
            starsCount += GetAllStarsForCampaign(storyId, i);
        }

        return starsCount;
    }

    public int GetAllStarsForCampaign(int storyId, int campaignId)
    {
        int starsCount = 0;
        for (int i = 0; i < _storiesProgress[storyId][campaignId].Count; i++)
        {
            starsCount += (int)_storiesProgress[storyId][campaignId][i][BattleStarsKey].n;
        }

        return starsCount;
    }

    public void FillBattlesState(List<CustomPair<int, List<bool>>> completedMission)
    {
        // The config fill runs first so campaigns exist before indexing. Only story 0 is written,
        // and pair.Key is used as its campaign index.
        FillEmptyProgressUsingConfig();
        foreach (var pair in completedMission)
        {
            JSONObject campaign = _storiesProgress[0][pair.Key];
            List<bool> missionsState = pair.Value;

            for (int j = 0; j < missionsState.Count; j++)
            {
                // States beyond the campaign's battle count are ignored.
                if (j >= campaign.Count)
                {
                    break;
                }

                campaign[j].SetField(BattleStateKey, missionsState[j] ? 1 : 0);
            }
        }
    }

    public void FillStarsCount(List<CustomPair<int, List<CustomPair<int, int>>>> starsCounts)
    {
        FillEmptyProgressUsingConfig();
        foreach (var pair in starsCounts)
        {
            int campaignId = pair.Key;
            List<CustomPair<int, int>> missionsPairs = pair.Value;

            foreach (CustomPair<int, int> missionsPair in missionsPairs)
            {
                int missionId = missionsPair.Key;

                // A mission id past the campaign's end stops this campaign's remaining pairs, so a
                // later in-range pair in the same list is not applied.
                if (missionId >= _storiesProgress[0][campaignId].Count)
                {
                    break;
                }

                _storiesProgress[0][campaignId][missionId].SetField(BattleStarsKey, missionsPair.Value);
            }
        }
    }

    private void FillEmptyProgress()
    {
        // Two empty stories are created so story ids 0 and 1 index existing arrays before any
        // config fill.
        _progress = JSONObject.Create();

        JSONObject progress = new JSONObject(JSONObject.Type.ARRAY);

        JSONObject firstStory = new JSONObject(JSONObject.Type.ARRAY);
        JSONObject secondStory = new JSONObject(JSONObject.Type.ARRAY);

        progress.Add(firstStory);
        progress.Add(secondStory);

        _progress.AddField(StoriesProgressKey, progress);
    }

    /// <summary>
    /// Only appends missing stories, campaigns and battles with state 0 and stars 0. Existing
    /// entries and their progress are kept, so it can be called repeatedly.
    /// </summary>
    private bool FillEmptyProgressUsingConfig()
    {
        // Without config stories, progress is left untouched and false is returned, which makes
        // the callers' guards return their defaults.
        if (ConfigsReader.Instance.StoriesData == null || ConfigsReader.Instance.StoriesData.Stories.Count == 0)
        {
            return false;
        }

        List<StoryData> storiesList = ConfigsReader.Instance.StoriesData.Stories;

        for (int i = 0; i < storiesList.Count; i++)
        {
            // Earlier positions were ensured on previous iterations, so a null here means the
            // array ends at i, and Add places the new story at index i. The same holds for
            // campaigns and battles below.
            if (_storiesProgress[i] == null)
            {
                _storiesProgress.Add(new JSONObject(JSONObject.Type.ARRAY));
            }

            JSONObject story = _storiesProgress[i];
            for (int j = 0; j < storiesList[i].CampaignsDatas.Count; j++)
            {
                if (story[j] == null)
                {
                    story.Add(new JSONObject(JSONObject.Type.ARRAY));
                }

                JSONObject campaign = story[j];
                for (int k = 0; k < storiesList[i].CampaignsDatas[j].MissionsList.Count; k++)
                {
                    if (campaign[k] == null)
                    {
                        // New battles start with state 0 and stars 0, so they read as not
                        // completed and add nothing to star totals.
                        JSONObject battle = new JSONObject();
                        battle.AddField(BattleStateKey, 0);
                        battle.AddField(BattleStarsKey, 0);

                        campaign.Add(battle);
                    }
                }
            }
        }

        return true;
    }
}
