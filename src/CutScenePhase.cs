/// <summary>
/// Cut scene phases: none, story, campaign, battle start, battle end, or story unlock.
/// </summary>
public enum CutScenePhase
{
    None,
    StoryCutScene,
    CampaignCutScene,
    BattleStartCutScene,
    BattleEndCutScene,
    UnlockStoryCutScene,
}
