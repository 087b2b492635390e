using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One battle node on a campaign's map. It shows the battle's number, its stars and mission type,
/// and whether it is open: the first battle always is, every later one once the battle before it
/// is won. A click on an open node brings up the mission start screen for its battle.
/// </summary>
public class BattleButtonView : MonoBehaviour
{
    [SerializeField]
    private UILabel _battleNumberLabel;
    [SerializeField]
    private GameObject _lockIcon;
    [SerializeField]
    private GameObject _bossIcon;
    [SerializeField]
    private GameObject _rewardIcon;
    [SerializeField]
    private List<GameObject> _stars;

    private int _storyId;
    private int _campaignId;
    private int _battleNumber;
    private bool _isOpened;
    private Func<GameObject> _onBattleClick;
    private Action _onBackToBattleScreen;
    private IMainMenuListener _mainMenuListener;

    /// <summary>
    /// onBattleClick switches the story view to its mission start screen and returns that screen;
    /// onBackToBattleScreen switches back to the map.
    /// </summary>
    public void Init(int storyId, int campaignId, int battleNumber, StoryData storyData, Func<GameObject> onBattleClick,
        Action onBackToBattleScreen, IMainMenuListener mainMenuListener)
    {
        _storyId = storyId;
        _campaignId = campaignId;
        _battleNumber = battleNumber;
        _onBattleClick = onBattleClick;
        _onBackToBattleScreen = onBackToBattleScreen;
        _mainMenuListener = mainMenuListener;

        StoredPlayer player = MainController.GameData.Player;
        _isOpened = battleNumber == 0 || player.GetBattleState(storyId, campaignId, battleNumber - 1);
        int starsCount = player.GetStarsNumberForBattle(storyId, campaignId, battleNumber);

        _battleNumberLabel.text = (battleNumber + 1).ToString();
        NGUITools.SetActive(_lockIcon, !_isOpened);
        for (int i = 0; i < _stars.Count; i++)
        {
            NGUITools.SetActive(_stars[i], i < starsCount);
        }

        // The map may have more nodes than the config has missions; those show no type.
        MissionType missionType = MissionType.Battle;
        List<CampaignMissionData> missions = storyData.CampaignsDatas[campaignId].MissionsList;
        if (battleNumber < missions.Count && Enum.IsDefined(typeof(MissionType), missions[battleNumber].MissionType))
        {
            missionType = (MissionType)Enum.Parse(typeof(MissionType), missions[battleNumber].MissionType);
        }
        NGUITools.SetActive(_bossIcon, missionType == MissionType.Boss);
        NGUITools.SetActive(_rewardIcon, missionType == MissionType.Reward);

        UIEventListener.Get(gameObject).onClick = OnBattleButtonClick;
        // A locked node cannot be touched, as locked campaigns on the campaign screen.
        var battleCollider = GetComponent<Collider>();
        if (battleCollider != null)
        {
            battleCollider.enabled = _isOpened;
        }
    }

    private void OnBattleButtonClick(GameObject go)
    {
        if (!_isOpened)
        {
            return;
        }

        AudioController.Instance.PlaySound("Selected");
        GameObject missionStartScreen = _onBattleClick();
        MissionStartView missionStartView = missionStartScreen.GetComponentInChildren<MissionStartView>();
        if (missionStartView == null)
        {
            GameLogger.LogWarning("Mission start screen has no MissionStartView");
            _onBackToBattleScreen();
            return;
        }

        missionStartView.Init(_mainMenuListener, _storyId, _campaignId, _battleNumber);
    }
}
