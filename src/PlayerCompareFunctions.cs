/*
 * Answers yes/no questions about one player's state by name, checking hand size, life, board
 * counts or a named card against fixed limits. Any unrecognised name answers true.
 */
using System;
using System.Linq;

public class PlayerCompareFunctions
{
    GamePlayer player;

    public PlayerCompareFunctions(GamePlayer player)
    {
        this.player = player;
    }

    public bool RunCompareFunc(string funcName)
    {
        switch (funcName)
        {
            case "handSizeUnder3":
                return HandSizeUnder(3);
            case "handSizeUnder4":
                return HandSizeUnder(4);
            case "lifeUnder10":
                return player.Life < 10;
            case "lifeUnder1":
                return player.Life < 1;
            case "selfHasMoreCardsInPlay":
                return player.Board.Cards.Count() > player.Opponent.Board.Cards.Count();
            case "warpSphereCountOver2":
                // Counts cards on the player's own board whose name matches exactly, so three or
                // more Warp Spheres are needed to pass.
                return player.Board.Cards.Count(card => card.Name.Equals("Warp Sphere")) > 2;
            default:
                return true;
        }
    }

    bool HandSizeUnder(int size)
    {
        return player.Hand.Count < size;
    }

    bool CompareTwo()
    {
        return true;
    }
}
