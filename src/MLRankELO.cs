/*
 * Tracks a player's wins, losses and summed opponent ratings and derives a rating from them. Every
 * recorded result, and both constructors, call Refresh, which rewrites CurrentRating. With no
 * games counted, Refresh leaves the starting 1000 in place.
 */
using System;

[Serializable]
public class MLRankELO
{
    public MLRankELO()
    {
        CurrentRating = 1000;
        Wins = 0;
        Losses = 0;
        SumOfOpponentsRatings = 0;
        Refresh();
    }

    public MLRankELO(decimal wins, decimal losses, decimal sum)
    {
        CurrentRating = 1000;
        Wins = wins;
        Losses = losses;
        SumOfOpponentsRatings = sum;
        Refresh();
    }

    /// <summary>
    /// Saved with the totals, so after load it holds the rating last computed.
    /// </summary>
    public decimal CurrentRating;

	public decimal Wins { get; private set; }

	public decimal Losses { get; private set; }

	public decimal SumOfOpponentsRatings { get; set; }

    /// <summary>
    /// A zero opponent rating is ignored: no loss is counted and the rating stays as it was.
    /// </summary>
    public void AddLossWithOpponentRating(decimal rating)
    {
        if (rating == 0) { return; }
        Losses++;
        SumOfOpponentsRatings += rating;
        Refresh();
    }

    public void AddWinWithOpponentRating(decimal rating)
    {
        if (rating == 0) { return; }
        Wins++;
        SumOfOpponentsRatings += rating;
        Refresh();
    }

    /// <summary>
    /// Maps the rating to a bracket ceiling; for example a rating of 1200 falls in the 1800 group.
    /// </summary>
    public int PlayerGroup()
    {
        if (CurrentRating < 800)
        {
            return 800;
        }
        if (CurrentRating < 1800)
        {
            return 1800;
        }
        return 2000;
    }

    public string CurrentRatingString()
    {
        return Math.Round(CurrentRating, MidpointRounding.AwayFromZero).ToString();
    }

    /// <summary>
    /// Average opponent rating shifted by 400 per net win: 2 wins, 1 loss and opponents summing
    /// 3000 give (3000 + 400) / 3 = 1133.33, stored as 1133.
    /// </summary>
    private void Refresh()
    {
        var D = 400;
        var influence = Wins - Losses;
        var n = Wins + Losses;

        if (n == 0) { return; }

        var newRating = SumOfOpponentsRatings + (influence * D);
        CurrentRating = Math.Round(newRating / n, MidpointRounding.AwayFromZero);
    }
}
