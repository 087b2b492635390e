using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store: one entry for every pack of every series in StoreData, each with its coin and money
/// price, and the player's coins. Clicks go to the IStoreListener. A bought pack is shown on the
/// unwrapping screen, its cards revealed one after another.
/// </summary>
public class StoreScreenView : MonoBehaviour
{
    #region Members

    [SerializeField]
    private UIEventListener _backButton;
    [SerializeField]
    private UIEventListener _addCoinsButton;
    [SerializeField]
    private UILabel _coinsLabel;
    [SerializeField]
    private UIGrid _packsGrid;

    private IStoreListener _listener;
    private readonly List<GameObject> _packs = new List<GameObject>();
    private GameObject _unwrappingScreen;
    private readonly List<UnwrappingCardView> _unwrappedCards = new List<UnwrappingCardView>();

    #endregion

    #region Unity lifecycle

    private void Awake()
    {
        LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
    }

    #endregion

    #region Public methods

    public static StoreScreenView Create(IStoreListener listener)
    {
        var storeScreenView = UIHelper.Instance.GetScreen<StoreScreenView>(PrefabName.StoreScreen);
        storeScreenView.Init(listener);
        return storeScreenView;
    }

    /// <summary>
    /// The store uses the game's shared block panel for its waits and messages.
    /// </summary>
    public void ShowPreloadPanel(bool show)
    {
        UIHelper.Instance.ShowPreloadPanel(show);
    }

    public void ShowTextPanel(bool show, string text, Action tapAction)
    {
        UIHelper.Instance.ShowTextPanel(show, text, tapAction);
    }

    public void UpdateCoins(string coins)
    {
        _coinsLabel.text = coins;
    }

    /// <summary>
    /// Rebuilds the pack list. Pack numbers start at 1 within each series, and pack n of every
    /// series takes the nth pack description.
    /// </summary>
    public void ShowProducts()
    {
        ClearPacks();

        StoreData storeData = ConfigsReader.Instance.StoreData;
        foreach (var series in storeData.SeriesDic)
        {
            for (int i = 0; i < series.Value.Count && i < storeData.PacksDescriptionsList.Count; i++)
            {
                CreatePack(series.Key, i + 1, series.Value[i], storeData.PacksDescriptionsList[i]);
            }
        }

        _packsGrid.repositionNow = true;
    }

    /// <summary>
    /// Opens the unwrapping screen over the store with the pack's cards; an upgraded card says so.
    /// </summary>
    public void ShowUnwrappingScreen(List<UnwrappedCardInfo> cards, string title)
    {
        CloseUnwrappingScreen();

        _unwrappingScreen = UIHelper.Instance.CreatePrefab<Transform>(PrefabName.StoreUnwrapperScreen, null).gameObject;
        SetLabelText(_unwrappingScreen.transform, "Title", title);
        UIEventListener.Get(_unwrappingScreen.transform.FindChild("CloseButton").gameObject).onClick = OnUnwrappingScreenCloseClick;

        var grid = _unwrappingScreen.transform.FindChild("CardsGrid").GetComponent<UIGrid>();
        foreach (var cardInfo in cards)
        {
            var cardView = UIHelper.Instance.CreateUnwrappingCardView(cardInfo.Card, grid.gameObject);
            if (cardInfo.WasUpgraded)
            {
                cardView.ShowUpgradeText(cardInfo.Card.Rarity);
            }
            _unwrappedCards.Add(cardView);
        }
        grid.repositionNow = true;

        StartCoroutine(RevealCards(new List<UnwrappingCardView>(_unwrappedCards)));
    }

    /// <summary>
    /// Clears what the last visit built, so the screen can be shown again.
    /// </summary>
    public void Dispose()
    {
        StopAllCoroutines();
        CloseUnwrappingScreen();
        ClearPacks();
        ShowPreloadPanel(false);
    }

    #endregion

    #region Event handlers

    private void OnBackButtonClick(GameObject go)
    {
        AudioController.Instance.PlayButtonSound();
        _listener.BackButtonClick();
    }

    private void OnAddCoinsButtonClick(GameObject go)
    {
        AudioController.Instance.PlayButtonSound();
        _listener.AddCoinsClick();
    }

    private void OnUnwrappingScreenCloseClick(GameObject go)
    {
        AudioController.Instance.PlayButtonSound();
        StopAllCoroutines();
        CloseUnwrappingScreen();
        UpdateCoins(_listener.GetPlayerGold());
    }

    #endregion

    #region Misc methods

    private void Init(IStoreListener listener)
    {
        _listener = listener;
        // Plain assignment, so a reused screen does not stack handlers.
        _backButton.onClick = OnBackButtonClick;
        _addCoinsButton.onClick = OnAddCoinsButtonClick;
        UpdateCoins(listener.GetPlayerGold());
    }

    /// <summary>
    /// A pack entry has the labels "Title" and "Description" and the buttons "CoinsButton" and
    /// "MoneyButton", each with a "Label" child for its price. A price the config leaves empty
    /// hides its button.
    /// </summary>
    private void CreatePack(Series series, int packNumber, StoreSeries storeSeries, StorePackDescription description)
    {
        var pack = UIHelper.Instance.CreatePrefab<Transform>(PrefabName.StorePack, _packsGrid.gameObject);
        pack.name = string.Format("{0}Pack{1}", series, packNumber);
        _packs.Add(pack.gameObject);

        var seriesName = LocalizationManager.Instance.GetLocalizedStringForKey(string.Format("@Cards.Series.{0}", series));
        SetLabelText(pack, "Title", string.Format("{0} - {1}", seriesName, description.Title));
        SetLabelText(pack, "Description", description.Description);

        var coinsButton = pack.FindChild("CoinsButton");
        NGUITools.SetActive(coinsButton.gameObject, !string.IsNullOrEmpty(storeSeries.Coins));
        SetLabelText(coinsButton, "Label", storeSeries.Coins);
        UIEventListener.Get(coinsButton.gameObject).onClick = go =>
        {
            AudioController.Instance.PlayButtonSound();
            _listener.BuyForCoinsClick(series, packNumber);
        };

        var moneyButton = pack.FindChild("MoneyButton");
        bool hasProduct = !string.IsNullOrEmpty(storeSeries.ProductID);
        NGUITools.SetActive(moneyButton.gameObject, hasProduct);
        SetLabelText(moneyButton, "Label", hasProduct ? _listener.GetMoneyCost(storeSeries.ProductID) : string.Empty);
        UIEventListener.Get(moneyButton.gameObject).onClick = go =>
        {
            AudioController.Instance.PlayButtonSound();
            _listener.BuyForMoneyClick(series, packNumber);
        };
    }

    private void ClearPacks()
    {
        foreach (var pack in _packs)
        {
            NGUITools.Destroy(pack);
        }
        _packs.Clear();
    }

    private void CloseUnwrappingScreen()
    {
        foreach (var cardView in _unwrappedCards)
        {
            cardView.Dispose();
        }
        _unwrappedCards.Clear();

        if (_unwrappingScreen != null)
        {
            NGUITools.Destroy(_unwrappingScreen);
            _unwrappingScreen = null;
        }
    }

    private static void SetLabelText(Transform parent, string childName, string text)
    {
        parent.FindChild(childName).GetComponent<UILabel>().text = text;
    }

    #endregion

    #region IEnumerators

    /// <summary>
    /// Each card's reveal starts when the one before it has finished.
    /// </summary>
    private IEnumerator RevealCards(List<UnwrappingCardView> cards)
    {
        foreach (var cardView in cards)
        {
            cardView.StartRevealAnimation();
            while (!cardView.IsAnimationFinished())
            {
                yield return null;
            }
        }
    }

    #endregion
}
