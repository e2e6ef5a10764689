/*
 * Player data shared by the games; ClearPlayer destroys every card object in the hand, empties the
 * hand, then runs the game's own clearing.
 */
using System.Collections.Generic;

namespace Card_Games
{
    public abstract class CardPlayer
    {
        public string Name;
        public string Uid;
        public List<Card> Hand;
        public bool IsPlaying;

        public void ClearPlayer()
        {
            foreach (var card in Hand)
                card.Remove();
            Hand.Clear();
            SpecialClear();
        }

        protected virtual void SpecialClear() { }
    }
}
