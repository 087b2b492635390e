/*
 * Shows the end-of-battle result from a dictionary of values: win or lose text, stars, gold, rank
 * and an optional reward card, while hiding buttons that don't apply. Create instantiates the
 * prefab and calls Init at once, so Init runs before Start. Start wires the buttons and, after the
 * frame ends, sizes the reward cells from the win box width. The main menu and next battle buttons
 * may pass through a rate popup first. Every button destroys the view and clears the player's
 * new-battle-won flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WinScreenView : MonoBehaviour
{
    [SerializeField]
    private UI2DSprite _winBoxSprite;
    [SerializeField]
    private UI2DSprite _oneStarSprite;
    [SerializeField]
    private UI2DSprite _twoStarsSprite;
    [SerializeField]
    private UI2DSprite _threeStarsSprite;
    [SerializeField]
    private UILabel _resultTextLabel;
    [SerializeField]
    private UILabel _coinsCountLabel;
    [SerializeField]
    private UILabel _rankLabel;
    [SerializeField]
    private GameObject _randomCardPrefab;
    [SerializeField]
    private UIGrid _rewardsContainerGrid;
    [SerializeField]
    private UIEventListener _mainMenuButton;
    [SerializeField]
    private UIEventListener _nextBattleButton;
    [SerializeField]
    private UIEventListener _replayBattleButton;

    private IGameListener _gameListener;
    private UIWidget _rewardsContainerWidget;
    private float _leftRelativeDefaultAnchor;
    /// <summary>
    /// Left anchor used when both gold and a reward card are shown; otherwise the prefab's own
    /// value, saved in Init, is used.
    /// </summary>
    private float _leftRelativeAnchorTwoRewards = 0.315f;

    private GameObject _randomCard;
    /// <summary>
    /// These three ratios scale reward widths from the win box width in ResizeRewards.
    /// </summary>
    private float _coinsContainerAspect = 0.142f;
    private float _randomCardAspect = 0.24f;
    private float _rewardsGridCellWidthAspect = 0.26f;

    private void Awake()
    {
        LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
    }

    private IEnumerator Start()
    {
        _mainMenuButton.onClick = OnMainMenuButtonClick;
        _nextBattleButton.onClick = OnNextBattleButtonClick;
        _replayBattleButton.onClick = OnReplayButtonClick;
        // Resizing happens after the current frame ends, by which time Init has already added any
        // reward card.
        yield return new WaitForEndOfFrame();
        ResizeRewards();
    }

    public static WinScreenView Create(IGameListener gameListener, Dictionary<string, object> result)
    {
        WinScreenView value = UIHelper.Instance.CreatePrefab<WinScreenView>(PrefabName.WinScreenView);
        value.Init(gameListener, result);
        
        return value;
    }

    private void Init(IGameListener gameListener, Dictionary<string, object> result)
    {
        _gameListener = gameListener;

        _rewardsContainerWidget = _rewardsContainerGrid.GetComponent<UIWidget>();
        // Saved before SetRewards may overwrite it.
        _leftRelativeDefaultAnchor = _rewardsContainerWidget.leftAnchor.relative;

        var winResult = (bool)result["WinResult"];
        // A "Rank" entry marks a multiplayer result; "WinResult" must be present as a bool in both
        // modes.
        var isMultiplayer = result.ContainsKey("Rank");
        // Only a single-player win sets this flag, which ShowRateScreen requires before offering
        // the rate popup.
        MainController.GameData.Player.IsNewBattleWon = isMultiplayer ? false : winResult;

        if (winResult)
        {
            AudioController.Instance.PlayGameMusic(false);
            AudioController.Instance.PlayWinMusic();            
            // Convert.ToInt32 accepts any boxed numeric type, unlike the direct casts used for the
            // other entries.
            var countOfStars = Convert.ToInt32(result["CountOfStars"]);
            _resultTextLabel.text = LocalizationManager.Instance.GetLocalizedStringForKey("@Game.WinScreen.winText");
            
            if (isMultiplayer)
            {
                SetMultiplayerRewards(result);
            }
            else
            {
                SetRewards(result);
            }
            
            SetStarsVisibility(countOfStars);

            if (isMultiplayer)
            {
                NGUITools.SetActive(_nextBattleButton.gameObject, false);
                NGUITools.SetActive(_rewardsContainerWidget.gameObject, false);
                NGUITools.SetActive(_replayBattleButton.gameObject, false);
            }
            else
            {
                // Ids are zero-based indexes, so the last one is Count - 1. For a story with 3
                // campaigns and a campaign with 5 missions, ids 2 and 4 hide Next, while any
                // earlier mission keeps it.
                var isLastCampaign = MainController.CurrentCampaignId == ConfigsReader.Instance.StoriesData.Stories[MainController.CurrentStoryId].CampaignsDatas.Count - 1;
                var isLastMission = MainController.CurrentBattleNumber == ConfigsReader.Instance.StoriesData.Stories[MainController.CurrentStoryId].CampaignsDatas[MainController.CurrentCampaignId].MissionsList.Count - 1;

                if (isLastMission)
                {
                    if (isLastCampaign)
                        NGUITools.SetActive(_nextBattleButton.gameObject, false);
                }
            }
        }
        else
        {
            SetStarsVisibility(0);
            _resultTextLabel.text = LocalizationManager.Instance.GetLocalizedStringForKey("@Game.WinScreen.loseText");
            if(isMultiplayer)
            {
                var rank = (int)result["Rank"];
                NGUITools.SetActive(_rankLabel.gameObject, true);
                NGUITools.SetActive(_replayBattleButton.gameObject, false);
                // On a multiplayer loss the rank uses a fixed English format, while a multiplayer
                // win uses a localized format string.
                _rankLabel.text = string.Format("Rank: {0}", rank);
            }
            NGUITools.SetActive(_nextBattleButton.gameObject, false);
            NGUITools.SetActive(_rewardsContainerWidget.gameObject, false);
        }
    }

    private void OnMainMenuButtonClick(GameObject go)
    {
        AudioController.Instance.StopSound();
        AudioController.Instance.PlaySound("Selected");
        Hide();
        // The flag is cleared only after ShowRateScreen has checked it; clearing it first would
        // always skip the rate popup.
        ShowRateScreen(() =>
            {
                _gameListener.StopGame();
            });
            
        MainController.GameData.Player.IsNewBattleWon = false;
    }

    private void OnNextBattleButtonClick(GameObject go)
    {
        AudioController.Instance.PlaySound("Selected");
        Hide();
        ShowRateScreen(() =>
            {
                _gameListener.NextBattle();
            });
        
        MainController.GameData.Player.IsNewBattleWon = false;
    }

    private void OnReplayButtonClick(GameObject go)
    {
        AudioController.Instance.PlaySound("Selected");
        Hide();
        // Replay skips the rate popup and reloads directly.
        _gameListener.ReloadCurrentBattle();
        MainController.GameData.Player.IsNewBattleWon = false;
    }

    private void ShowRateScreen(Action closeAction)
    {
        // Any one of these conditions runs closeAction at once: a network game, the rate box
        // disabled, the player's rate check returning false, no new single-player win, or the game
        // already rated.
        if (MainController.IsNetworkGame || !ParseData.EnableRateBox || !MainController.GameData.Player.ShouldDisplayRatePopup() || !MainController.GameData.Player.IsNewBattleWon || MainController.GameData.Player.HaveRatedGame)
        {
            closeAction();
            return;
        }
        
        // Read before the popup is created. The first callback marks the game rated, saves and
        // opens this link; closeAction is passed to the popup as its second callback.
        string urlForRate = GameManager.Instance.MarketLink;
        RateGamePopup.Create(() =>
            {
                MainController.GameData.Player.HaveRatedGame = true;
                MainController.GameData.Save(true);

                Application.OpenURL(urlForRate);
            }, closeAction);
    }

    private void SetRewards(Dictionary<string, object> result)
    {
        // Without rewards, the gold container (the coin label's parent) is hidden. With rewards,
        // "Gold" and "MissionType" must be present as ints.
        var needAddRewards = (bool)result["NeedAddRewards"];
        if (needAddRewards)
        {
            var goldCount = (int)result["Gold"];
            var missionType = (MissionType)(int)result["MissionType"];

            _coinsCountLabel.text = goldCount.ToString();

            // Only Reward missions show a card; a card that cannot be built falls back to the
            // default anchor and shows gold alone.
            if (missionType == MissionType.Reward)
            {
                var rewardCard = (string)result["rewardCard"];
                GameCard card = GameCard.CardWithDefinition(CardDatabase.CardDefinitionForName(rewardCard));
                
                if (card == null)
                {
                    GameLogger.Log("Reward card was not set. CardDefinition == null");
                    _rewardsContainerWidget.leftAnchor.relative = _leftRelativeDefaultAnchor;
                }
                else
                {
                    _randomCard = NGUITools.AddChild(_rewardsContainerGrid.gameObject, _randomCardPrefab);
                    _randomCard.name = "RandomCardSprite";
                    
                    List<Transform> list = _rewardsContainerGrid.GetChildList();
                    // Swaps the sibling order of the first two grid children after the card is
                    // appended.
                    list[0].SetSiblingIndex(1);
                    list[1].SetSiblingIndex(0);

                    _rewardsContainerWidget.leftAnchor.relative = _leftRelativeAnchorTwoRewards;

                    card.SetReady(true);
                    UIWidget cardContainer = _randomCard.transform.FindChild("ContainerForCard").GetComponent<UIWidget>();
                    CardView cardView = UIHelper.Instance.CreateCardView(card, cardContainer.gameObject);
                    
                    card.CardView = cardView;
                    NGUITools.SetActive(cardView.gameObject, true);
                    NGUITools.MarkParentAsChanged(cardView.gameObject);

                    // Sized to the container, then anchored to stretch across its full width with
                    // no offset.
                    cardView.SetSize(new Vector2(cardContainer.width, cardContainer.height));

                    UIWidget cardWidget = cardView.GetComponent<UIWidget>();
                    cardWidget.leftAnchor.target = cardContainer.transform;
                    cardWidget.rightAnchor.target = cardContainer.transform;
                    cardWidget.leftAnchor.absolute = 0;
                    cardWidget.leftAnchor.relative = 0;
                    cardWidget.rightAnchor.absolute = 0;
                    cardWidget.rightAnchor.relative = 1;

                    UIDragDropCard drag = cardView.GetComponent<UIDragDropCard>();
                    // Drag is turned off on this displayed card.
                    drag.enabled = false;
                }
            }
            else
            {
                _rewardsContainerWidget.leftAnchor.relative = _leftRelativeDefaultAnchor;
            }
        }
        else
        {
            NGUITools.SetActive(_coinsCountLabel.transform.parent.gameObject, false);
        }
    }

    /// <summary>
    /// Multiplayer wins add no card. With NeedAddRewards false nothing here changes; otherwise
    /// "Gold" and "Rank" must be ints.
    /// </summary>
    private void SetMultiplayerRewards(Dictionary<string, object> result)
    {
        var needAddRewards = (bool)result["NeedAddRewards"];
        if(needAddRewards)
        {
            var goldCount = (int)result["Gold"];

            _coinsCountLabel.text = goldCount.ToString();

            var rank = (int)result["Rank"];
            NGUITools.SetActive(_rankLabel.gameObject, true);
            _rankLabel.text = string.Format(LocalizationManager.Instance.GetLocalizedStringForKey("@Game.WinScreen.YourRank.text"), rank);
        }
    }

    private void SetStarsVisibility(int countOfStars)
    {
        // With 2 stars the first two sprites show and the third hides; 0 hides all three, and
        // values above 3 show all three.
        NGUITools.SetActive(_oneStarSprite.gameObject, countOfStars > 0);
        NGUITools.SetActive(_twoStarsSprite.gameObject, countOfStars > 1);
        NGUITools.SetActive(_threeStarsSprite.gameObject, countOfStars > 2);
    }

    private void Hide()
    {
        AudioController.Instance.StopSound();
        Destroy(transform.gameObject);
    }

    private void ResizeRewards()
    {
        // For a win box 1000 wide, the cell width is 260, the gold container 142 and the card
        // frame 240; the grid then lays out again.
        _rewardsContainerGrid.cellWidth = _winBoxSprite.width * _rewardsGridCellWidthAspect;
        _rewardsContainerGrid.repositionNow = true;
        _coinsCountLabel.transform.parent.GetComponent<UI2DSprite>().width = (int)(_winBoxSprite.width * _coinsContainerAspect);

        if (_randomCard != null)
        {
            _randomCard.GetComponent<UI2DSprite>().width = (int)(_winBoxSprite.width * _randomCardAspect);
        }
    }
}
