/*
 * President player holding a current rank and a NextRank, starting with an empty hand so
 * ClearPlayer works from the start.
 */
using System.Collections.Generic;

namespace Card_Games.President
{
    public class PresidentPlayer : CardPlayer
    {
        public PRank Rank;
        public PRank NextRank;

        public PresidentPlayer(string name, string uid, PRank rank)
        {
            Name = name;
            Uid = uid;
            Hand = new List<Card>();
            Rank = rank;
        }
    }
}
