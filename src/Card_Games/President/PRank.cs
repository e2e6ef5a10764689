/*
 * Player ranks in President, listed from President at the top down to Scum.
 */
namespace Card_Games.President
{
    public enum PRank
    {
        President,
        VicePres,
        Minister,
        Neutral,
        HigherScum,
        HighScum,
        Scum
    }
}
