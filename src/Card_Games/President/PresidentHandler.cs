/*
 * Runs one networked game of President: the master client seats players in random order, cards are
 * dealt (twice with the double pack), and the ranks from the previous game decide who starts and
 * who swaps cards. Turns move through Order, a list of Players indexes. Every play comes to
 * PlayerActionSpecial over the PlayerAction RPC, so each client changes the same shared state
 * (_value, _inARow, _skip, _remainingPlayers) the same way. A round ends by setting
 * _remainingPlayers to 0, and NextTurn then clears the board. Players who join or leave mid-game
 * are fitted into Order by seat position, and the master sends them ranks and order through RPCs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Card_Games.President
{
    public class PresidentHandler : BasicCardGen
    {
        /* Declarations. */
        [SerializeField]
        private InteractiveCardCanvas _cardCanvas = null;
        [SerializeField]
        private GameObject[] _deckCards = null;
        
        /// <summary>
        /// Count of cards collected from finished rounds, used to choose how many deck stacks
        /// ResetBoard shows.
        /// </summary>
        private int _nbInDeck = 0;
        /// <summary>
        /// Rising draw order for cards put in the middle, so each play is drawn above the last one.
        /// </summary>
        private int _displayNb = 0;
        private int _nbWinners = 0;
        /// <summary>
        /// False until someone empties their hand in this game; the first finisher ends the current
        /// round at once.
        /// </summary>
        private bool _firstFinish = false;
        
        private readonly List<Card> _middle = new List<Card>();
        
        /// <summary>
        /// Number of cards per play in the current round, fixed by the first play; 0 means the next
        /// play sets it.
        /// </summary>
        private int _nbPlayCards = 0;
        private EValue _value = EValue.Three;
        /// <summary>
        /// Set after a matching play, so the next player must match the value or pass without
        /// leaving the round.
        /// </summary>
        private bool _skip = false;
        /// <summary>
        /// How many plays in a row have had the same value; checked against _squareTable.
        /// </summary>
        private int _inARow = 0;
        /// <summary>
        /// Players still in the current round; 0 or less makes NextTurn clear the board.
        /// </summary>
        private int _remainingPlayers = 0;
        /// <summary>
        /// Play direction, flipped by a play of four cards (six with the double pack);
        /// AssignNextRank uses it to tell which finishing card gives Scum.
        /// </summary>
        private bool _ascending = true;
        /// <summary>
        /// Order position of the player who made the last real play; passing ignores the forced
        /// skip for this player, and NextTurn hands them the new round.
        /// </summary>
        private int _lastPlayer = -1;
        
        /// <summary>
        /// Set when a Scum exists at board setup, so NextTurn swaps cards before the first turn.
        /// </summary>
        private bool _cardGiving = false;
        /// <summary>
        /// Clients still to confirm the card exchange; each UpdateCountRpc takes one off on every
        /// client.
        /// </summary>
        private int _count = 0;

        /// <summary>
        /// Setting for the two-pack game; _dealingSecond copies it before each deal and also picks
        /// the double-pack values during play.
        /// </summary>
        private bool _doublePack = false;
        private bool _dealingSecond = false;

        private bool _moreRanks = false;

        private bool _reversed = false;

        private bool _newPlayerBlock = false;
        /// <summary>
        /// x: side offset of the top and bottom seats, y: their height, z: side offset of the left
        /// and right seats.
        /// </summary>
        private readonly Vector3 _positions = new Vector3(90f, 85f, 175f);
        /// <summary>
        /// Seat numbers in walking order around the table by GetPos: bottom left, left, top left,
        /// top middle, top right, right, bottom right, bottom middle. WaitForInit follows this walk
        /// to place a joining player in Order.
        /// </summary>
        private readonly List<int> _maxOrder = new List<int>
        {
            0, 5, 3, 7, 1, 4, 2, 6
        };

        /// <summary>
        /// Same-value plays in a row that end the round, by pack (row 0 single, row 1 double) and
        /// by cards per play minus one; -1 is never reached. Example: single pack, singles: the
        /// fourth matching single clears the board.
        /// </summary>
        private readonly int[,] _squareTable =
        {
            {4, 2, 2, -1, -1, -1},
            {6, 3, 2, 2, 2, 2}
        };
    
        /* Base functions. */
        protected override void SpecialInit(string[] uidList, string[] nameList)
        {
            /* Init jokers, hand size, card deck. */
            Jokers = true;
            // HandSize is used as the stride that turns a card index into a seat (index /
            // HandSize). Example: 4 players gives (int)13.5 + 1 = 14.
            HandSize = (int)(54 / (float)uidList.Length) + 1;
            _dealingSecond = _doublePack;
            foreach (GameObject deckCard in _deckCards)
            {
                deckCard.SetActive(true);
            }
        
            foreach (Card middleCard in _middle)
            {
                if (middleCard != null)
                {
                    middleCard.Remove();
                }
            }
            _middle.Clear();
            
            _cardGiving = false;
        
            _reversed = false;
            
            /* Create list of players. */
            List<CardPlayer> p = new List<CardPlayer>();
            for (int i = 0; i < uidList.Length; i++)
            {
                p.Add(new PresidentPlayer(nameList[i], uidList[i], PRank.Neutral));
            }
        
            // With fewer than two players Players stays empty and no info panels are set up.
            if (p.Count < 2)
                return;
        
            /* Randomize order. */
            while (p.Count > 0)
            {
                // Moves players one at a time to a random position, so the seat order is shuffled.
                int i = Random.Range(0, p.Count);
                Players.Add(p[i]);
                p.RemoveAt(i);
            }
        
            foreach (PlayerInfo pi in PlayerInfos)
            {
                pi.ResetInfo();
            }
        
            /* Init players. */
            for (int i = 0; i < Players.Count; i++)
            {
                // The Players index is passed as the seat number, which sets the panel position in
                // PresidentInfo.Init.
                PlayerInfos[i].Init(Players[i].Name, PRank.Neutral, i);
            }
        }

        protected override void CheckJoin()
        {
            NewGame();
        }

        protected override void NewGameSpecial()
        {
            /* Revive playerinfos. */
            for (int i = 0; i < Players.Count; i++)
            {
                // A slot can be null after a player leaves (WaitForInit2), so the indexes of the
                // others stay the same.
                if (Players[i] != null)
                {
                    Players[i].ClearPlayer();
                    Players[i].IsPlaying = true;
                    ((PresidentInfo)PlayerInfos[i]).ToggleWinner(false, "Neutral");
                    ((PresidentPlayer)Players[i]).NextRank = PRank.Neutral;
                }
            }
        
            /* Init game variables. */
            _count = Players.Count;
            // _count is the number of confirmations ExchangeCards waits for; a fresh deal starts
            // with the pack stacks empty.
            _dealingSecond = _doublePack;
            _cardCanvas.Reset();
            _lastPlayer = -1;
            _remainingPlayers = Players.Count;
            DistributeSpeed = _doublePack ? 0.1f : 0.15f;
            _nbInDeck = 0;
        
            /* Remove cards on board. */
            foreach (Card middleCard in _middle)
            {
                if (middleCard != null)
                {
                    middleCard.Remove();
                }
            }
            _middle.Clear();

            /* A player who joined gets ranks and order before the cards. */
            if (PhotonNetwork.IsMasterClient)
                AskInfo();
        }

        protected override bool InitBoardSpecial()
        {
            // A joining client has no ranks or Order yet; it asks the master, and NewPlayerInit
            // calls back here once NewPlayer is cleared.
            if (NewPlayer)
            {
                PhotonView.RPC("AskInfo", RpcTarget.MasterClient);
                return false;
            }
            ResetBoard();
            _ascending = true;
            _firstFinish = false;
            _nbWinners = 0;
            // Starts at the last position so the first increment in NextTurn wraps to position 0.
            CurrentTurn = Order.Count - 1;
            _displayNb = 0;
            for (var i = 0; i < Players.Count; i++)
            {
                ((PresidentInfo)PlayerInfos[i]).UpdateRank(((PresidentPlayer)Players[i]).Rank);
            }
            // With no Scum from a previous game, the starting order is set later in
            // DistributeHandsSpecial.
            if (Players.FindIndex(x => ((PresidentPlayer) x).Rank == PRank.Scum) == -1)
                return false;
            // Rotates Order until the Scum is first, so the Scum plays first in the new game.
            while (((PresidentPlayer) Players[Order[0]]).Rank != PRank.Scum)
            {
                Order.Add(Order[0]);
                Order.RemoveAt(0);
            }
            _cardGiving = true;
            return false;
        }

        private void ResetBoard()
        {
            // Cards in the middle go to the collected pile. packCard is a quarter of the pack: 13
            // for one pack, 27 for two. Example: 30 collected cards with one pack passes the tests
            // at 0, 13 and 26, so three stacks show.
            _nbInDeck += _middle.Count;
            int packCard = (54 * (_dealingSecond ? 2 : 1)) / 4;
            if (_nbInDeck > 0)
                _deckCards[0].SetActive(true);
            if (_nbInDeck > packCard)
                _deckCards[1].SetActive(true);
            if (_nbInDeck > 2 * packCard)
                _deckCards[2].SetActive(true);
            if (_nbInDeck > 3 * packCard)
                _deckCards[3].SetActive(true);
            
            foreach (Card middleCard in _middle)
            {
                middleCard.Remove();
            }
            _middle.Clear();
        
            _value = EValue.Three; 
            _nbPlayCards = 0;
            _skip = false;
            _inARow = 0;
            // Recounted below from IsPlaying; players who are out are dimmed to 0.3.
            _remainingPlayers = 0;

            for (int i = 0; i < Players.Count; i++)
            {
                if (Players[i].IsPlaying)
                {
                    _remainingPlayers++;
                }
                PlayerInfos[i].ChangeColor(Players[i].IsPlaying ? 0f : 0.3f);
            }
        }

        /* Cards functions. */
        protected override List<int> GetMaxOrder()
        {
            return _maxOrder;
        }

        /// <summary>
        /// Every client adds the card to the hand list; only the owner's client puts it on its own
        /// card canvas.
        /// </summary>
        protected override void DistributeCardSpecial(Card card, int index)
        {
            /* Server logic. */
            Players[index].Hand.Add(card);
            ((PresidentInfo)PlayerInfos[index]).UpdateCards(Players[index].Hand.Count);
        
            /* Client logic. */
            if (PhotonNetwork.LocalPlayer.UserId == Players[index].Uid)
            {
                StartCoroutine(_cardCanvas.AddCard(card.GetSprite(), (int)card.Value, card.Uid));
            }
        }

        /// <summary>
        /// Returning true after the first pass of a double-pack game deals again; the master alone
        /// sends the NewCards RPC, with a tick-based int, so it goes out once.
        /// </summary>
        protected override bool DistributeHandsSpecial()
        {
            if (_dealingSecond)
            {
                _dealingSecond = false;
                if (PhotonNetwork.IsMasterClient)
                {
                    PhotonView.RPC("NewCards", RpcTarget.AllViaServer, (int)DateTime.Now.Ticks);
                }
                return true;
            }
            
            foreach (GameObject obj in _deckCards)
            {
                obj.SetActive(false);
            }
            // Reset so the next game deals two packs again.
            _dealingSecond = _doublePack;
            // When nobody is Scum (the first game), the holder of the queen of clubs starts, and
            // play turns toward the holder of the queen of spades by the shorter way.
            if (Players.FindIndex(x => ((PresidentPlayer) x).Rank == PRank.Scum) == -1)
                return false;
            int c = Players.FindIndex(x => x.Hand.FindIndex(y => y.Suit == ESuit.Clubs && y.Value == EValue.Queen) != -1);
            int s = Players.FindIndex(x => x.Hand.FindIndex(y => y.Suit == ESuit.Spades && y.Value == EValue.Queen) != -1);
            int ordC = Order.FindIndex(x => Players[x].Uid == Players[c].Uid);
            // Steps along Order from the clubs holder to the spades holder. Example: 4 players
            // with 3 steps is more than 4 / 2, so Order is reversed and the spades holder comes
            // next.
            int diff = 0;
            while (Players[Order[(ordC + diff) % Players.Count]].Uid != Players[s].Uid)
            {
                diff++;
            }
            if (diff > Players.Count / 2)
            {
                Order.Reverse();
                // Recorded so WaitForInit walks the seats in the same direction.
                _reversed = true;
            }
            while (Players[Order[0]].Uid != Players[c].Uid)
            {
                Order.Add(Order[0]);
                Order.RemoveAt(0);
            }
            return false;
        }

        /* Game logic. */
        protected override IEnumerator NextTurn()
        {
            // A client waiting for NewPlayerInit has no Order to play on.
            if (NewPlayer)
                yield break;

            if (_cardGiving)
            {
                // The exchange has to finish before the first turn; the flag is cleared only
                // afterwards.
                yield return StartCoroutine(ExchangeCards());
                _cardGiving = false;
            }
            
            if (_remainingPlayers <= 0)
            {
                // Sets the turn to one before the last player to play, so the increment below
                // gives them the new round.
                CurrentTurn = _lastPlayer;
                CurrentTurn = (CurrentTurn + Order.Count - 1) % Order.Count;
                foreach (CardPlayer player in Players)
                {
                    // Everyone still holding cards comes back for the next round; ResetBoard then
                    // counts them.
                    player.IsPlaying = player.Hand.Count != 0;
                }
                ResetBoard();
                // With one player left, that player takes the rank after all the winners and the
                // game ends.
                if (_remainingPlayers <= 1)
                {
                    ((PresidentPlayer) Players.Find(x => x.IsPlaying)).NextRank = GetRank(_nbWinners);
                    End();
                    yield break;
                }
            }

            CurrentTurn = (CurrentTurn + 1) % Order.Count;
            if (Players[Order[CurrentTurn]].IsPlaying)
            {
                PlayerInfos[Order[CurrentTurn]].ToggleTurnBorder(true);
                if (Players[Order[CurrentTurn]].Uid == PhotonNetwork.LocalPlayer.UserId)
                {
                    EnableTurn();
                }
            }
            else
            {
                // Skips players who are out by starting a new coroutine, which advances the turn
                // again.
                StartCoroutine(NextTurn());
            }
        }

        private IEnumerator ExchangeCards()
        {
            PRank localRank = ((PresidentPlayer) Players.Find(x => x.Uid == PhotonNetwork.LocalPlayer.UserId)).Rank;
            // When GiveCards returns true, this client sends its confirmation at once; otherwise
            // the confirmation comes from OnClick_GiveCards.
            if (_cardCanvas.GiveCards(localRank, _moreRanks))
            {
                PhotonView.RPC("UpdateCountRpc", RpcTarget.AllViaServer);
            }
            // Waits until every client has confirmed, so all choices are final before any cards
            // move.
            while (_count > 0)
            {
                yield return new WaitForFixedUpdate();
            }
            int[] cards = _cardCanvas.PlayCards().ToArray();
            PhotonView.RPC("GiveCardsRpc", RpcTarget.AllViaServer, cards, (int)localRank);
            _cardCanvas.Sleep();
            yield return new WaitForSeconds(1.5f);
        }

        public void OnClick_GiveCards()
        {
            PhotonView.RPC("UpdateCountRpc", RpcTarget.AllViaServer);
        }

        [PunRPC]
        public void UpdateCountRpc()
        {
            _count--;
        }

        [PunRPC]
        public void GiveCardsRpc(int[] cards, int rank)
        {
            // p gives and n receives: n has the rank whose value is Scum's value minus this one,
            // so the ranks trade in pairs. Nothing moves if either rank is missing.
            int p = Players.FindIndex(x => (int)((PresidentPlayer)x).Rank == rank);
            int n = Players.FindIndex(x => (int)((PresidentPlayer) x).Rank == (int) PRank.Scum - rank);
            if (p == -1 || n == -1 || cards == null)
                return;
            bool l = Players[n].Uid == PhotonNetwork.LocalPlayer.UserId;
            foreach (int id in cards)
            {
                int index = Players[p].Hand.FindIndex(x => x.Uid == id);
                // Ids not in the giver's hand are skipped.
                if (index == -1)
                    continue;
                Card card = Players[p].Hand[index];
                Players[p].Hand.Remove(card);
                Players[n].Hand.Add(card);
                if (l)
                {
                    StartCoroutine(_cardCanvas.AddCard(card.GetSprite(), (int)card.Value, card.Uid));
                }
                // n * HandSize is the first card index of seat n, so GetPos and GetRot return that
                // seat.
                card.Move(GetPos(n * HandSize), GetRot(n * HandSize), Vector2.zero, false);
            }
        }

        /* Player functions. */
        protected override Vector2 GetPos(int index)
        {
            // index / HandSize is the seat. Seats 0, 2, 6 sit at the bottom at x -90, +90, 0;
            // seats 1, 3, 7 at the top at x +90, -90, 0; seat 4 at the right and seat 5 at the
            // left. Example: HandSize 14, index 30 is seat 2, at (90, -85).
            switch (index / HandSize)
            {
                case 0:
                case 2:
                case 6:
                    return new Vector2(((index / HandSize) == 2 ? 1 : ((index / HandSize) == 0 ? -1 : 0)) * _positions.x, -_positions.y);
                case 1:
                case 3:
                case 7:
                    return new Vector2(((index / HandSize) == 3 ? -1 : ((index / HandSize) == 1 ? 1 : 0)) * _positions.x, _positions.y);
                case 4:
                case 5:
                    return new Vector2(((index / HandSize) == 4 ? 1 : -1) * _positions.z, ((index / HandSize) == 4 ? 1 : -1));
                default:
                    return Vector2.zero;
            }
        }

        /// <summary>
        /// Faces the cards toward each seat: bottom 0, top 180, right 90, left 270 degrees.
        /// </summary>
        protected override int GetRot(int index)
        {
            switch (index / HandSize)
            {
                case 0:
                case 2:
                case 6:
                    return 0;
                case 1:
                case 3:
                case 7:
                    return 180;
                case 4:
                    return 90;
                case 5:
                    return 270;
                default:
                    return 0;
            }
        }

        protected override void PlayerActionSpecial(params object[] args)
        {
            /* Pass. */
            if ((bool) args[0])
            {
                // A pass under a forced skip only uses up the skip and keeps the player in the
                // round; otherwise the player drops out until the board is cleared. The last
                // player to play is never bound by the skip.
                if (_skip && _lastPlayer != CurrentTurn)
                {
                    _skip = false;
                    return;
                }
                Players[Order[CurrentTurn]].IsPlaying = false;
                PlayerInfos[Order[CurrentTurn]].ChangeColor(0.3f);
                _remainingPlayers--;
                return;
            }

            _lastPlayer = CurrentTurn;
            
            /* Set cards to board. */
            List<Card> hand = Players[Order[CurrentTurn]].Hand;
            int[] ids = (int[]) args[1];
            // The first play of a round fixes how many cards each later play uses; extra ids are
            // ignored.
            _nbPlayCards = _nbPlayCards == 0 ? ids.Length : _nbPlayCards;

            // Ends as the value of the last non-joker card played, or Joker when only jokers were
            // played.
            EValue hv = EValue.Joker;
            
            for (int i = 0; i < _nbPlayCards && i < ids.Length; i++)
            {
                int index = hand.FindIndex(x => x.Uid == ids[i]);
                if (index == -1)
                    continue;
                Card card = hand[index];
                Players[Order[CurrentTurn]].Hand.Remove(card);
                _middle.Add(card);
                card.SetOrder(_displayNb++);
                card.Move(new Vector2(Random.Range(-7.5f, 7.5f), Random.Range(-7.5f, 7.5f)), 
                    (int) card.transform.eulerAngles.z + Random.Range(-15, 15), 
                    _deckCards[1].transform.position, true);
                if (card.Value != EValue.Joker)
                {
                    hv = card.Value;
                }
            }
            ((PresidentInfo)PlayerInfos[Order[CurrentTurn]]).UpdateCards(Players[Order[CurrentTurn]].Hand.Count);

            if (Players[Order[CurrentTurn]].Hand.Count == 0)
            {
                AssignNextRank(hv);
                Players[Order[CurrentTurn]].IsPlaying = false;
                // The first player to finish, or a finish that leaves at most one hand with cards,
                // ends the round right away.
                if (!_firstFinish || IsLastPlayer())
                {
                    _firstFinish = true;
                    _remainingPlayers = 0;
                    return;
                }
                _remainingPlayers--;
            }

            // A joker-only play (unless it answers a forced skip) or a play of value Zero clears
            // the board.
            if ((hv == EValue.Joker && !_skip) || hv == EValue.Zero)
            {
                _remainingPlayers = 0; // Skip.
                return;
            }

            _skip = false;
            // A play of four cards (six with two packs) turns the direction around.
            if (_nbPlayCards == (_dealingSecond ? 6 : 4))
            {
                _ascending = !_ascending;
            }
            // A joker counts as matching the current value.
            if (_value == hv || hv == EValue.Joker)
            {
                _inARow++;
                if (_nbPlayCards >= 1 && _nbPlayCards <= 6)
                {
                    if (_inARow == _squareTable[(_dealingSecond ? 1 : 0), _nbPlayCards - 1])
                    {
                        _remainingPlayers = 0; // Skip.
                        return;
                    }
                }
                // A second or later matching play in a row forces the next player to match or
                // pass.
                _skip = _inARow != 1;
            }
            else
            {
                _inARow = 1;
                _value = hv;
            }
        }

        /// <summary>
        /// True when at most one player still holds cards, and also when none do.
        /// </summary>
        private bool IsLastPlayer()
        {
            bool l = false;
            foreach (CardPlayer p in Players)
            {
                if (p.Hand.Count == 0)
                    continue;
                if (l)
                {
                    return false;
                }
                l = true;
            }
            return true;
        }

        /// <summary>
        /// pos is an Order position, CurrentTurn by default. Finishing on the lowest card for the
        /// current direction makes the player Scum, and each earlier holder of Scum, HighScum or
        /// HigherScum moves up one place. Any other finish takes the next winner rank.
        /// </summary>
        private void AssignNextRank(EValue val, int pos = -1)
        {
            if (pos == -1)
            {
                pos = CurrentTurn;
            }
            if (val == (_ascending ? EValue.Zero : EValue.Three))
            {
                // The current holders are found before the new Scum is written, so the search does
                // not find the new one.
                int s = Players.FindIndex(x => ((PresidentPlayer)x).NextRank == PRank.Scum);
                ((PresidentPlayer) Players[Order[pos]]).NextRank = PRank.Scum;
                if (s == -1)
                    return;
                
                int hs = Players.FindIndex(x => ((PresidentPlayer) x).NextRank == PRank.HighScum);
                ((PresidentPlayer) Players[s]).NextRank = GetRank(Players.Count - 2);
                if (hs == -1)
                    return;
                
                int hhs = Players.FindIndex(x => ((PresidentPlayer) x).NextRank == PRank.HigherScum);
                ((PresidentPlayer) Players[hs]).NextRank = GetRank(Players.Count - 3);
                if (hhs == -1)
                    return;
                
                ((PresidentPlayer) Players[hhs]).NextRank = GetRank(Players.Count - 4);
                return;
            }
            ((PresidentPlayer) Players[Order[pos]]).NextRank = GetRank(_nbWinners++);
        }

        private void End()
        {
            // Shows each final rank, then makes it the rank used in the next game.
            for (int i = 0; i < Players.Count; i++)
            {
                ((PresidentInfo)PlayerInfos[i]).ToggleWinner(true, ((PresidentPlayer)Players[i]).NextRank.ToString());
                ((PresidentPlayer)Players[i]).Rank = ((PresidentPlayer)Players[i]).NextRank;
                ((PresidentPlayer)Players[i]).NextRank = PRank.Neutral;
            }
            if (PhotonNetwork.IsMasterClient)
            {
                _cardCanvas.NewGame();
            }
        }

        /// <summary>
        /// pos 0 is the first finisher. With 4 players: President, VicePres, HighScum, Scum. With 3
        /// the middle player is Neutral. Minister and HigherScum need 6 or more players and
        /// _moreRanks.
        /// </summary>
        private PRank GetRank(int pos)
        {
            int n = Players.Count;
            if (pos == 0)
                return PRank.President;
            if (pos == n - 1)
                return PRank.Scum;
            if (n > 3)
            {
                if (pos == 1)
                    return PRank.VicePres;
                if (pos == n - 2)
                    return PRank.HighScum;
                if (n > 5 && _moreRanks)
                {
                    if (pos == 2)
                        return PRank.Minister;
                    if (pos == n - 3)
                        return PRank.HigherScum;
                }
            }
            return PRank.Neutral;
        }

        /* Player actions. */
        protected override void ExecuteCommandSpecial(params object[] args)
        {
            // args[0] is the command name; "double" and "more" switch a setting for later games on
            // this client.
            string i = (string) args[0];
            switch (i)
            {
                case "new":
                    if (PhotonNetwork.IsMasterClient)
                    {
                        Start();
                    }
                    return;
                case "skip":
                    _cardCanvas.Sleep();
                    // Sends an empty pass through the PlayerAction RPC, as a pass button would.
                    PlayerAction(true, new int[]{});
                    return;
                case "double":
                    _doublePack = !_doublePack;
                    return;
                case "more":
                    _moreRanks = !_moreRanks;
                    return;
            }
        }

        private void EnableTurn()
        {
            // The last player to play gets no turn sound when the turn comes back to them.
            if (_lastPlayer != CurrentTurn)
            {
                PlayerInfos[Order[CurrentTurn]].PlayTurnSound();
            }
            // The skip flag is left out for the last player to play, matching the pass rule in
            // PlayerActionSpecial.
            _cardCanvas.NextTurn(_nbPlayCards, _value, _skip && !(_lastPlayer == CurrentTurn), _ascending);
        }

        public void OnClick_EndTurn(bool pass)
        {
            List<int> ids = pass ? new List<int>() : _cardCanvas.PlayCards();
            _cardCanvas.Sleep();
            // Sent to everyone, so each client runs PlayerActionSpecial with the same data.
            PhotonView.RPC("PlayerAction", RpcTarget.All, pass, ids.ToArray());
        }

        protected override void PlayerEnteredRoom(Player otherPlayer)
        {
            Debug.Log(otherPlayer.NickName);
            StartCoroutine(WaitForInit(otherPlayer));
        }

        private IEnumerator WaitForInit(Player otherPlayer)
        {
            while (NewPlayerWait)
            {
                yield return new WaitForFixedUpdate();
            }

            // Reuses a slot left null by a departed player so other indexes stay the same; the
            // newcomer sits out the current game.
            int index = Players.FindIndex(x => x == null);
            if (index == -1)
            {
                Players.Add(new PresidentPlayer(otherPlayer.NickName, otherPlayer.UserId, PRank.Neutral));
                index = Players.Count - 1;
            }
            else
            {
                Players[index] = new PresidentPlayer(otherPlayer.NickName, otherPlayer.UserId, PRank.Neutral);
            }
            PlayerInfos[index].Init(Players[index].Name, PRank.Neutral, index);
            Players[index].IsPlaying = false;

            // Walks the seats in _maxOrder from the seat of Order[0], reversed if play runs the
            // other way. Each seat that matches the next Order entry moves posInc on; reaching the
            // newcomer's seat inserts them there. If every seat in Order is passed, they are added
            // at the end.
            int l = Order[CurrentTurn];
            int i = 1;
            int posInc = 0;
            var gps = new List<int>(_maxOrder);
            if (_reversed)
                gps.Reverse();
            int o = gps.FindIndex(x => x == Order[posInc]);
            posInc++;
            while (i < gps.Count && posInc < Order.Count)
            {
                if (gps[(o + i) % gps.Count] == Order[posInc])
                {
                    posInc++;
                }
                else if (gps[(o + i) % gps.Count] == index)
                {
                    Order.Insert(posInc,index);
                    break;
                }
                i++;
            }

            if (posInc == Order.Count)
            {
                Order.Add(index);
            }

            // Insertion moves positions, so the turn is found again by player index.
            CurrentTurn = Order.FindIndex(x => x == l);

            // If a President exists or is about to, the game is running; the newcomer gets Scum
            // through the lowest-card branch of AssignNextRank.
            if (Players.FindIndex(x => ((PresidentPlayer) x).Rank == PRank.President || ((PresidentPlayer) x).NextRank == PRank.President) == -1)
                yield break;
            
            AssignNextRank(_ascending ? EValue.Zero : EValue.Three, posInc);
            if (PhotonNetwork.IsMasterClient)
                _newPlayerBlock = true;
        }

        protected override void JoinedRoom()
        {
            // Blocks turns and board setup on this client until the master's data arrives.
            NewPlayer = true;
            PhotonView.RPC("AskPlayers", RpcTarget.MasterClient);
        }

        [PunRPC]
        public void AskPlayers()
        {
            if (!PhotonNetwork.IsMasterClient)
                return;
            StartCoroutine(WaitForNewPlayer());
        }

        /// <summary>
        /// Waits until WaitForInit has placed the newcomer, then sends players and settings to the
        /// other clients; only a client with NewPlayer set uses them.
        /// </summary>
        private IEnumerator WaitForNewPlayer()
        {
            while (!_newPlayerBlock)
            {
                yield return new WaitForFixedUpdate();
            }

            _newPlayerBlock = false;
            string[] names = new string[Players.Count];
            string[] uid = new string[Players.Count];
            for (int i = 0; i < Players.Count; i++)
            {
                names[i] = Players[i].Name;
                uid[i] = Players[i].Uid;
            }
            PhotonView.RPC("SendPlayers", RpcTarget.Others, names, uid, _doublePack, _moreRanks, _reversed);
        }

        [PunRPC]
        public void SendPlayers(string[] names, string[] uid, bool doublePack, bool moreRanks, bool reversed)
        {
            if (!NewPlayer)
                return;
            
            for (int i = 0; i < uid.Length && i < names.Length; i++)
            {
                Players.Add(new PresidentPlayer(names[i], uid[i], PRank.Neutral));
            }
            _doublePack = doublePack;
            _moreRanks = moreRanks;
            _dealingSecond = _doublePack;
            _reversed = reversed;
            
            for (int i = 0; i < Players.Count; i++)
            {
                PlayerInfos[i].Init(Players[i].Name, PRank.Neutral, i);
            }
        }
        
        [PunRPC]
        public void AskInfo()
        {
            int[] ranks = new int[Players.Count];
            for (int i = 0; i < Players.Count; i++)
            {
                // Null slots from departed players are sent as Neutral so the array lines up with
                // Players indexes.
                ranks[i] = (int) (((PresidentPlayer) Players[i])?.Rank ?? PRank.Neutral);
            }
            PhotonView.RPC("NewPlayerInit", RpcTarget.Others, ranks, Order.ToArray());
        }

        [PunRPC]
        public void NewPlayerInit(int[] ranks, int[] order)
        {
            if (!NewPlayer)
                return;
            
            /* Init jokers, hand size, card deck. */
            Jokers = true;
            // Sized from the master's player count, as in SpecialInit.
            HandSize = (int)(54 / (float)ranks.Length) + 1;
            _dealingSecond = _doublePack;
            foreach (GameObject deckCard in _deckCards)
            {
                deckCard.SetActive(true);
            }
            for (int i = 0; i < Players.Count && i < ranks.Length; i++)
            {
                ((PresidentPlayer)Players[i]).Rank = (PRank) ranks[i];
                ((PresidentPlayer) Players[i]).NextRank = PRank.Neutral;
            }
            Order.Clear();
            foreach (int o in order)
            {
                Order.Add(o);
            }

            // Cleared before the call so InitBoardSpecial sets up the board instead of asking for
            // info again.
            NewPlayer = false;
            InitBoardSpecial();
        }

        protected override void PlayerLeftRoom(Player otherPlayer)
        {
            StartCoroutine(WaitForInit2(otherPlayer));
        }

        private IEnumerator WaitForInit2(Player otherPlayer)
        {
            while (NewPlayerWait)
            {
                yield return new WaitForFixedUpdate();
            }

            /* Stop score if only 2 players. */
            if (Order.Count <= 2 && PhotonNetwork.InRoom)
            {
                PhotonNetwork.LeaveRoom();
                yield break;
            }

            /* Remove player. */
            foreach (PlayerInfo info in PlayerInfos)
            {
                info.Remove();
            }
            int leaving = Players.FindIndex(x => x != null && x.Uid == otherPlayer.UserId);
            if (leaving == -1)
                yield break;
            int ord = Order.FindIndex(x => x == leaving);

            if (ord == -1)
                yield break;
            Players[leaving].ClearPlayer();
            // The slot is set to null, not removed, so the other players keep their indexes and
            // seats.
            Players[leaving] = null;
            Order.RemoveAt(ord);

            if (PhotonNetwork.IsMasterClient)
                Start();
        }

        protected override void MasterLeftRoom(Player newMaster)
        {
            // Only the client that becomes master shows the master console.
            if (newMaster.UserId == PhotonNetwork.LocalPlayer.UserId)
            {
                _cardCanvas.MasterConsole.SetActive(true);
            }
        }
    }
}
