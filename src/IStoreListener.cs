/// <summary>
/// Store screen callbacks; gold and money costs come back as strings, and packs are bought by
/// series and pack number.
/// </summary>
public interface IStoreListener
{
	 void BackButtonClick();

    void AddCoinsClick();

    string GetPlayerGold();

    string GetMoneyCost(string productId);

    void BuyForMoneyClick(Series series, int packNumber);

    void BuyForCoinsClick(Series series, int packNumber);
}
