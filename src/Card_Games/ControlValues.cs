/*
 * Card suits and values; values run Two to Ace, then Joker, and Zero aliases Two.
 */
namespace Card_Games
{
    public enum ESuit { Hearts, Diamonds, Spades, Clubs, Jokers }
    public enum EValue { Two, Three, Four, Five, Six, Seven, Eight, Nine, Ten, Jack, Queen, King, Ace, Joker, Zero = Two }
}
