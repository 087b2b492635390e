/*
 * Runs the card-pack store screen. Show builds the view, checks connectivity and IAP readiness,
 * then loads product data asynchronously into a dictionary that price lookups read. A purchase,
 * paid either with real money through IAPManager or with player gold, opens a confirmation popup.
 * On success it draws random cards for each rarity, raises their owned counts, saves game data and
 * hands the cards to the view's unwrapping screen. The hardware back handler is detached while a
 * popup is open and reattached in the popup's close action. Hide removes the gold listener and
 * disposes the view.
 */
using UnityEngine;
using Fabric.Answers;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Pairs one drawn pack card with a flag saying whether it was swapped for a card of the next
/// rarity up.
/// </summary>
public class UnwrappedCardInfo
{
    public UnwrappedCardInfo(GameCard card, bool wasUpgraded)
    {
        Card = card;
        WasUpgraded = wasUpgraded;
    }

    public GameCard Card { get; private set; }
    public bool WasUpgraded { get; private set; }
}

public class StoreController : IStoreListener
{
    private IMainController _mainController;

    private StoreScreenView _storeView;
    /// <summary>
    /// Set only by the product-data callback in Show, so it stays null until then; GetMoneyCost
    /// treats null as not loaded.
    /// </summary>
    private Dictionary<string, ProductDataAdapter> _loadedProducts;

    public StoreController(IMainController mainController)
    {
        _mainController = mainController;
    }

    #region IStoreListener

    /// <summary>
    /// The back subscription must be removed here because Hide removes only the gold listener and
    /// leaves the hardware back handler subscribed.
    /// </summary>
    void IStoreListener.BackButtonClick()
    {
        MainController.OnHWBackButton -= OnHwBackButton;
        Hide();
        _mainController.ShowMainMenu();
    }
    void IStoreListener.AddCoinsClick()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable) return;
        TapJoyManager.Instance.ShowOffers();
    }
    string IStoreListener.GetMoneyCost(string productId)
    {
        // Returns the placeholder before products arrive or for an unknown id. A purchased product
        // shows the localized purchased label instead of its price.
        if (_loadedProducts == null) return "---";
        // The lookup uses the lowercased id, so only lowercase dictionary keys can match.
        string id = productId.ToLower();
        if (_loadedProducts.ContainsKey(id))
        {
            if (_loadedProducts[id].IsPurchased)
            {
                return LocalizationManager.Instance.GetLocalizedStringForKey("@Menus.Store.GetPurchasedItem.label");
            }
            else
                return _loadedProducts[id].ProductPrice;
        }
        
        return "---";
    }
    string IStoreListener.GetPlayerGold()
    {
        return MainController.GameData.Player.Gold.ToString();
    }
    void IStoreListener.BuyForMoneyClick(Series series, int packNumber)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable) return;
        // Pack numbers are 1-based, so pack 1 reads element 0 of both the series list and
        // PacksDescriptionsList.
        string productId = ConfigsReader.Instance.StoreData.SeriesDic[series][packNumber - 1].ProductID.ToLower();

        string title = LocalizationManager.Instance.GetLocalizedStringForKey("@Menus.Store.PurchasePopup.title");
        string moneyCost = ((IStoreListener)this).GetMoneyCost(productId);
        string message = string.Format(LocalizationManager.Instance.GetLocalizedStringForKey("@Menus.Store.PurchasePopup.message"), series.ToString(), moneyCost);
        string unwrappingScreenTitle = string.Format("{0} - {1}", series.ToString(), ConfigsReader.Instance.StoreData.PacksDescriptionsList[packNumber - 1].Title);
        // The back handler is detached while the popup is open and restored by OnCloseAction, so
        // the hardware back button can't leave the store from under the popup.
        MainController.OnHWBackButton -= OnHwBackButton;
        MessageBox popup = MessageBox.Create(title, message,
            () =>
            {
                IAPManager.PurchaseConsumableProduct(productId, (success, sku) =>
                    {
                        if (success)
                        {
                            GameLogger.Log("Success purchased " + sku + " product for " + moneyCost);
                            Analytics.MonoSingleton<Analytics.Flurry>.Instance.LogEvent("IAP_Purchase", new Dictionary<string, string>() {
                                {"ProductID", sku},
                                {"AmountPaid", moneyCost}
                            });
                         
                            // Cards are generated and granted only after the purchase callback
                            // reports success.
                            _storeView.ShowUnwrappingScreen(GenerateAndIncreaseRandomCardsForPack(series, packNumber), unwrappingScreenTitle);
                        }
                        else
                        {
                            GameLogger.Log("Failed purchase " + sku + " product.");
                        }

                        // Runs after both success and failure. moneyCost is the displayed price
                        // string, so if it doesn't parse as a decimal the logged amount stays 0.
                        decimal decimalMoneyCost = 0;
                        decimal.TryParse(moneyCost, out decimalMoneyCost);

                        Answers.LogPurchase(decimalMoneyCost, "USD", success, sku);
                    });
            }, null,
            LocalizationManager.Instance.GetLocalizedStringForKey("@Menus.YesLabel"),
            LocalizationManager.Instance.GetLocalizedStringForKey("@Menus.NotNowLabel"));

        popup.OnCloseAction = () =>
        {
            MainController.OnHWBackButton += OnHwBackButton;
        };

    }
    void IStoreListener.BuyForCoinsClick(Series series, int packNumber)
    {
        string title = LocalizationManager.Instance.GetLocalizedStringForKey("@Menus.Store.PurchasePopup.title");
        string coinsCost = ConfigsReader.Instance.StoreData.SeriesDic[series][packNumber - 1].Coins;
        string message = string.Format(LocalizationManager.Instance.GetLocalizedStringForKey("@Menus.Store.PurchasePopup.message") + " coins", series.ToString(), coinsCost);
        string unwrappingScreenTitle = string.Format("{0} - {1}", series.ToString(), ConfigsReader.Instance.StoreData.PacksDescriptionsList[packNumber - 1].Title);
        // int.Parse throws if the configured Coins string isn't a plain integer.
        int coins = int.Parse(coinsCost);

        MainController.OnHWBackButton -= OnHwBackButton;
        // The not-enough-gold case shows a plain message box and still restores the back handler
        // when it closes.
        if (MainController.GameData.Player.Gold < coins)
        {
            MessageBox.Create(title, "Not enough coins").OnCloseAction = () => MainController.OnHWBackButton += OnHwBackButton;
        }
        else
        {
            MessageBox popup = MessageBox.Create(title, message,
                () =>
            {
                // The balance is checked again at confirmation time because gold can change while
                // the popup is open. If it no longer covers the cost, no gold is taken and no
                // cards are drawn.
                if (MainController.GameData.Player.Gold >= coins)
                {
                    MainController.GameData.Player.UpdateGoldBy(-coins);

                    Analytics.MonoSingleton<Analytics.Flurry>.Instance.LogEvent("Pack_Purchase_Coins", new Dictionary<string, string>() {
                        {"ProductID", ConfigsReader.Instance.StoreData.SeriesDic[series][packNumber - 1].ProductID},
                        {"AmountPaid", coinsCost + " coins"}
                    });                    

                    _storeView.ShowUnwrappingScreen(GenerateAndIncreaseRandomCardsForPack(series, packNumber), unwrappingScreenTitle);
                }
            }, null,
                LocalizationManager.Instance.GetLocalizedStringForKey("@Menus.YesLabel"),
                LocalizationManager.Instance.GetLocalizedStringForKey("@Menus.NotNowLabel"));

            popup.OnCloseAction = () =>
            {
                MainController.OnHWBackButton += OnHwBackButton;
            };
           
        }
    }

    #endregion

    #region Public methods

    public void Show()
    {
        // Hide undoes the gold listener subscription, while the back handler is removed by each
        // caller of Hide before it calls it.
        MainController.OnHWBackButton += OnHwBackButton;
        MainController.GameData.Player.AddGoldListener(OnGoldUpdated);

        ShowStoreScreen();
        // The preload panel stays up until either the product callback or OnFailedLoadStore hides
        // it.
        _storeView.ShowPreloadPanel(true);        

        // Lack of connectivity blocks the store only when the online store is enabled in config;
        // an uninitialized IAPManager blocks it regardless.
        bool noInternet = ConfigsReader.Instance.StoreData.EnabledOnlineStore &&
                          Application.internetReachability == NetworkReachability.NotReachable;
        bool iapNotInit = !IAPManager.IsInited;

        if (noInternet || iapNotInit)
        {
            OnFailedLoadStore();
        }
        else
        {
            // Products load asynchronously. Until this callback stores them, prices show the
            // placeholder.
            IAPManager.RequestProductsData(infos => 
            {
                GameLogger.Log("Store Controller: Request Product Data Callback!");
                _storeView.ShowPreloadPanel(false);
                _loadedProducts = infos;
                _storeView.ShowProducts();
            },
            OnFailedLoadStore);
        }
    }

    private void OnGoldUpdated(int amount)
    {
        _storeView.UpdateCoins(amount.ToString());
    }    
    private void OnHwBackButton(GameObject gameObject)
    {
        ((IStoreListener)this).BackButtonClick();
    }
    private void OnFailedLoadStore()
    {
        _storeView.ShowPreloadPanel(false);
        // The error panel's button closes the store the same way the back button does.
        _storeView.ShowTextPanel(true,
            LocalizationManager.Instance.GetLocalizedStringForKey("@Menus.Store.ErrorMessage"),
            () =>
            {
                _storeView.ShowTextPanel(false, null, null);
                MainController.OnHWBackButton -= OnHwBackButton;
                Hide();
                _mainController.ShowMainMenu();
            }
        );
    }
    public void Hide()
    {
        MainController.GameData.Player.RemoveGoldListener(OnGoldUpdated);
        IAPManager.ResetProductDataRequest();

        // _storeView is still null if Hide runs before Show has created the view.
        if (_storeView != null)
        {
            _storeView.Dispose();
            _storeView.gameObject.SetActive(false);
        }
    }

    #endregion

    #region Private helpers

    private void ShowStoreScreen()
    {
        _storeView = StoreScreenView.Create(this);
    }

    private List<UnwrappedCardInfo> GenerateAndIncreaseRandomCardsForPack(Series series, int packNumber)
    {
        StorePackDescription packDescr = ConfigsReader.Instance.StoreData.PacksDescriptionsList[packNumber - 1];

        // Cards come out ordered commons, then uncommons, then rares. Each draw has already raised
        // its owned count, and the single save below persists all of them.
        List<UnwrappedCardInfo> cardsInside = new List<UnwrappedCardInfo>(GenerateAndIncreaseCardsForRarity(series, CardRarity.Common, packDescr.CommonNumber));
        cardsInside.AddRange(GenerateAndIncreaseCardsForRarity(series, CardRarity.Uncommon, packDescr.UncommonNumber));
        cardsInside.AddRange(GenerateAndIncreaseCardsForRarity(series, CardRarity.Rare, packDescr.RareNumber));        
        MainController.GameData.Save(true);
        return cardsInside;
    }

    private List<UnwrappedCardInfo> GenerateAndIncreaseCardsForRarity(Series series, CardRarity rarity, int count)
    {
        List<UnwrappedCardInfo> cardList = new List<UnwrappedCardInfo>();
        List<IReadOnlyCardDefinition> cardDefinitions = CardDatabase.GetSeriesCardDefinitionsForRarity(series, rarity);

        // Draws until exactly count cards are collected. Duplicates are possible because each draw
        // picks an independent random index, and a count of 0 or less returns an empty list.
        while (cardList.Count < count)
        {
            // Integer Random.Range excludes the upper bound, so the index falls in 0..Count-1.
            int index = UnityEngine.Random.Range(0, cardDefinitions.Count);
            GameCard card = GameCard.CardWithDefinition(cardDefinitions[index]);

            bool wasUpgraded = false;
            // Float Random.Range includes both ends. With CardRarityUpgradeChance 10, values in
            // [1,10) upgrade, roughly 9 chances in 99, and a chance of 1 or less never upgrades.
            float randomValue = UnityEngine.Random.Range(1f, 100f);
            if (randomValue < ConfigsReader.Instance.StoreData.CardRarityUpgradeChance)
            {
                // The next rarity is the enum value one above the slot's rarity, for example
                // Common becomes Uncommon.
                CardRarity nextRarity = rarity + 1;
                GameLogger.Log("Next rarity = " + nextRarity);
                List<IReadOnlyCardDefinition> nextRarityCardDefinitions = CardDatabase.GetSeriesCardDefinitionsForRarity(series, nextRarity);
                
                // If the next rarity has no cards in this series, the originally drawn card is
                // kept and not marked as upgraded.
                if (nextRarityCardDefinitions.Count > 0)
                {
                    int nextRarityIndex = UnityEngine.Random.Range(0, nextRarityCardDefinitions.Count);
                    card = GameCard.CardWithDefinition(nextRarityCardDefinitions[nextRarityIndex]);
                    wasUpgraded = true;
                }
            }

            cardList.Add(new UnwrappedCardInfo(card, wasUpgraded));
            // The owned count is raised by name for whichever card was finally kept, upgraded or
            // not.
            CardDatabase.AddCountForCard(card.Name, 1);
        }

        return cardList;
    }
    
    #endregion
}
