/*
 * Runs a networked Texas hold'em style game on top of BasicCardGen. Each hand deals two cards per
 * player, charges the dealer and the seat before it, then cycles betting turns through Order until
 * action returns to the last raiser. It deals three, one and one shared cards, then settles a
 * showdown through HandCheck. Every client applies the same actions through Photon RPCs, while
 * only the master client restarts games and carries stacks across a player joining. CurrentTurn,
 * _firstPlayer and _isFirstTurn are indices and flags into Order that NextTurn,
 * PlayerActionSpecial and the leave handler must keep consistent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using static Card_Games.Poker.HandCheck.HandCode;

namespace Card_Games.Poker
{
    public class PokerHandler : BasicCardGen
    {
        /// <summary>
        /// Starting stack for every new seat and for any joining player without a saved count.
        /// </summary>
        private const int BaseTokens = 10000;
        /// <summary>
        /// Forced bet taken from the dealer seat each hand; it also becomes the opening amount to
        /// call.
        /// </summary>
        private const int DealerBet = 100;
        [SerializeField] private InputCanvas _inputCanvas;

        [SerializeField] private GameObject _endGameCanvas;
        [SerializeField] private TMP_Text _gameWinnerText;
        [SerializeField] private Button _nextGameButton;

        /// <summary>
        /// Shared board cards: slots 0 to 2 fill together, then 3, then 4. Reveal reads which slots
        /// are null to decide what to deal next.
        /// </summary>
        private readonly Card[] _river = new Card[5];
        private int _pot;
        
        public TMP_Text PotText;
        private int _currentBid;

        /// <summary>
        /// Index into Order, not a player index, of the seat the betting round must come back to
        /// before the next street; it moves to whoever raises.
        /// </summary>
        private int _firstPlayer;
        /// <summary>
        /// True until the turn pointer has passed the last Order slot once, so the opening seat is
        /// not taken for the end of the round.
        /// </summary>
        private bool _isFirstTurn;
        private int _remainingPlayers;

        /// <summary>
        /// Parallel lists the master fills in PlayerEnteredRoom and CheckJoin reads to give
        /// returning players their saved stacks; SetTokens clears them.
        /// </summary>
        private readonly List<string> _uIds = new List<string>();
        private readonly List<int> _tokens = new List<int>();

        /// <summary>
        /// Returned by GetMaxOrder; read against GetPos, these seats run bottom-left, left,
        /// top-left, top-centre, top-right, right, bottom-right, bottom-centre, once round the
        /// table.
        /// </summary>
        private readonly List<int> _maxOrder = new List<int>
        {
            0, 5, 3, 7, 1, 4, 2, 6
        };

        /// <summary>
        /// With fewer than two players it stops after hiding the end screen. Otherwise it moves
        /// players into Players in random order, clears leftover board cards, and binds info panel
        /// i to seat i.
        /// </summary>
        protected override void SpecialInit(string[] uidList, string[] nameList)
        {
            HandSize = 2;
            _endGameCanvas.SetActive(false);

            var temp = new List<CardPlayer>();
            for (var i = 0; i < uidList.Length; i++)
                temp.Add(new PokerPlayer(nameList[i], uidList[i], BaseTokens));

            if (temp.Count < 2) return;

            while (temp.Count != 0)
            {
                // Random.Range with int arguments excludes the upper bound, so r is always a valid
                // index into temp.
                var r = UnityEngine.Random.Range(0, temp.Count);
                Players.Add(temp[r]);
                temp.RemoveAt(r);
            }
            
            // On a restart the board can still hold cards from the previous game.
            foreach (var card in _river)
                if (card != null)
                    card.Remove();

            foreach (var t in PlayerInfos) t.ResetInfo();
            
            for (var i = 0; i < Players.Count; i++)
                PlayerInfos[i].Init(Players[i].Name, BaseTokens, i);

            _inputCanvas.SetBidStep(50);
            _inputCanvas.SetTurn(false);
        }

        /// <summary>
        /// Master only: builds a seat-indexed token array, defaulting to BaseTokens and using the
        /// saved count wherever a seat's Uid is in _uIds. SetTokens then applies it on every
        /// client.
        /// </summary>
        protected override void CheckJoin()
        {
            NewPlayer = false;
            if (!PhotonNetwork.IsMasterClient) return;
            
            var tokens = new int[Players.Count];
            for (var i = 0; i < tokens.Length; i++) tokens[i] = BaseTokens;
            
            for (var i = 0; i < Players.Count; i++)
            {
                var p = _uIds.FindIndex(x => x == Players[i].Uid);
                if (p != -1)
                    tokens[i] = _tokens[p];
            }

            // AllViaServer routes the call through the server to every client including the
            // master, so all of them apply the array the same way.
            PhotonView.RPC("SetTokens", RpcTarget.AllViaServer, new object[] { tokens });
        }

        /// <summary>
        /// Players with no tokens sit the hand out. TurnTokens records each stack before any bet,
        /// so a rejoin restore rolls back the hand in progress.
        /// </summary>
        protected override void NewGameSpecial()
        {
            for (var i = 0; i < Players.Count; i++)
                if (Players[i] != null)
                {
                    Players[i].ClearPlayer();
                    Players[i].IsPlaying = ((PokerPlayer) Players[i]).Tokens != 0;

                    ((PokerInfo) PlayerInfos[i]).ToggleBid(Players[i].IsPlaying, i);
                    ((PokerInfo) PlayerInfos[i]).ToggleWinner(false);
                    ((PokerPlayer) Players[i]).TurnTokens = ((PokerPlayer) Players[i]).Tokens;
                }

            _remainingPlayers = 0;
            foreach (var player in Players)
                if (player != null && player.IsPlaying)
                    _remainingPlayers++;

            for (var i = 0; i < 5; i++)
                if (_river[i] != null)
                {
                    _river[i].Remove();
                    _river[i] = null;
                }
        }

        /// <summary>
        /// Returns true to end the game when only one player still has tokens. Otherwise the first
        /// playing seat at the front of Order becomes dealer and is rotated to the back, so
        /// Order.Count - 1 is always the dealer and index 0 acts first.
        /// </summary>
        protected override bool InitBoardSpecial()
        {
            ((PokerInfo) PlayerInfos[Order[Order.Count - 1]]).ToggleDealer(false);

            if (_remainingPlayers == 1)
            {
                CelebrateWinner();
                return true;
            }

            var currentBidder = 0;
            // Rotates past sat-out seats until a playing one is at the front.
            while (!Players[Order[currentBidder]].IsPlaying)
            {
                Order.Add(Order[0]);
                Order.RemoveAt(0);
            }
            
            ((PokerInfo) PlayerInfos[Order[0]]).ToggleDealer(true);
            
            Order.Add(Order[0]);
            Order.RemoveAt(0);

            _isFirstTurn = true;
            CurrentTurn = -1;
            _firstPlayer = 0;
            _pot = 0;
            PotText.text = "Current Pot : 0 Tokens";
            _inputCanvas.LastBid = DealerBet;
            _currentBid = DealerBet;

            // The dealer pays DealerBet, then the nearest playing seat before it in Order pays 50.
            // Example with four entries where index 2 sits out: index 3 pays 100, index 2 is
            // skipped, index 1 pays 50.
            currentBidder = Order.Count - 1;
            Bid(Order[currentBidder], DealerBet);
            // currentBidder is 0 only when Order has a single entry, so there is no second seat to
            // charge.
            if (currentBidder == 0) return false;

            currentBidder--;
            while (!Players[Order[currentBidder]].IsPlaying)
                currentBidder--;

            Bid(Order[currentBidder], 50);

            Debug.Log("This turn :");
            foreach (var pos in Order)
                if (Players[pos] != null && Players[pos].IsPlaying)
                    Debug.Log(Players[pos].Name + " " + ((PokerPlayer) Players[pos]).Paid);

            return false;
        }

        protected override List<int> GetMaxOrder()
        {
            return _maxOrder;
        }

        /// <summary>
        /// IsOwner is set only on the client whose user id matches the seat, so each client marks
        /// only its own cards.
        /// </summary>
        protected override void DistributeCardSpecial(Card card, int index)
        {
            Players[index].Hand.Add(card);
            if (PhotonNetwork.LocalPlayer.UserId == Players[index].Uid)
                card.IsOwner = true;
        }

        /// <summary>
        /// Advances CurrentTurn through Order. Wrapping back to _firstPlayer after the first full
        /// pass closes the betting round, resets bids and deals the next street; after the last
        /// street the showdown ends the hand. Folded seats and all-in seats (zero tokens) are
        /// skipped by restarting the coroutine.
        /// </summary>
        protected override IEnumerator NextTurn()
        {
            // Everyone else folded, so the pot goes to the last playing seat; the empty hand list
            // makes DeclareWinner show Unknown.
            if (_remainingPlayers == 1)
            {
                var l = new List<int> {Players.FindIndex(x => x != null && x.IsPlaying)};
                DeclareWinner(l, new List<HandCheck.HandCode>());
                yield break;
            }

            // CurrentTurn starts at -1, so the first call lands on 0.
            CurrentTurn = (CurrentTurn + 1) % Order.Count;
            if (CurrentTurn == _firstPlayer && !_isFirstTurn)
            {
                NewTurn();
                if (Reveal()) yield break;
                // Gives the board cards time to land: PlaceMiddleCards takes 1.75 s for three
                // cards and 1.5 s for one.
                yield return new WaitForSeconds(2.25f);
            }

            // Reaching the dealer's slot ends the first pass; until then, landing on _firstPlayer
            // cannot close the round.
            if (CurrentTurn == Order.Count - 1)
                _isFirstTurn = false;

            if (Players[Order[CurrentTurn]].IsPlaying && ((PokerPlayer) Players[Order[CurrentTurn]]).Tokens != 0)
            {
                PlayerInfos[Order[CurrentTurn]].ToggleTurnBorder(true);
                // Every client shows the border, but only the acting player's own client opens the
                // input.
                if (Players[Order[CurrentTurn]].Uid == PhotonNetwork.LocalPlayer.UserId)
                    EnableTurn();
            }
            else
                StartCoroutine(NextTurn());
        }

        /// <summary>
        /// Card index / 2 is the seat, and a seat's two cards sit DeltaPos to either side of its
        /// centre. Example: index 5 is seat 2 and odd, giving (1 * 90 + 15, -85) = (105, -85). Side
        /// seats 4 and 5 spread the pair vertically, with the sign flipped between them.
        /// </summary>
        protected override Vector2 GetPos(int index)
        {
            var seat = index / 2;
            switch (seat)
            {
                case 0 or 2 or 6:
                    var x = seat == 0 ? -1 : seat == 2 ? 1 : 0;
                    return new Vector2(x * _positions.x + (index % 2 == 0 ? -1 : 1) * DeltaPos, -_positions.y);

                case 1 or 3 or 7:
                    var y = seat == 3 ? -1 : seat == 1 ? 1 : 0;
                    return new Vector2(y * _positions.x + (index % 2 == 0 ? -1 : 1) * DeltaPos, _positions.y);

                case 4 or 5:
                    return new Vector2((seat == 4 ? 1 : -1) * _positions.z,
                        (seat == 4 ? 1 : -1) * (index % 2 == 0 ? -1 : 1) * DeltaPos);

                default:
                    return Vector2.zero;
            }
        }

        /// <summary>
        /// Half the gap between a seat's two cards.
        /// </summary>
        private const int DeltaPos = 15;

        /// <summary>
        /// x and y place the top and bottom seats; z places the side seats 4 and 5.
        /// </summary>
        private readonly Vector3 _positions = new Vector3(90, 85, 175);

        /// <summary>
        /// The two cards of a seat tilt 5 degrees either way; top seats add 180, and side seats add
        /// 90 or 270.
        /// </summary>
        protected override int GetRot(int index)
        {
            switch (index / 2)
            {
                case 0 or 2 or 6:
                    return index % 2 == 0 ? 5 : -5;

                case 1 or 3 or 7:
                    return 180 + (index % 2 == 0 ? -5 : 5);

                case 4:
                    return 90 + (index % 2 == 0 ? 5 : -5);

                case 5:
                    return 270 + (index % 2 == 0 ? 5 : -5);

                default:
                    return 0;
            }
        }

        /// <summary>
        /// args[0] true means a bid of args[1] tokens, false means fold. A bid that lifts this
        /// seat's Paid above the current bid is a raise: LastBid becomes the raise size and the
        /// round restarts from this seat. Example: current bid 100, Paid reaches 300, so LastBid is
        /// 200 and the current bid is 300.
        /// </summary>
        protected override void PlayerActionSpecial(params object[] args)
        {
            if ((bool) args[0])
            {
                Bid(Order[CurrentTurn], (int) args[1]);

                var bid = ((PokerPlayer) Players[Order[CurrentTurn]]).Paid;
                if (bid > _currentBid)
                {
                    _inputCanvas.LastBid = bid - _currentBid;
                    _currentBid = bid;
                    _firstPlayer = CurrentTurn;
                }
            }
            else
            {
                // Folding clears the seat's hand state; tokens it already paid stay in the pot.
                Players[Order[CurrentTurn]].ClearPlayer();
                Players[Order[CurrentTurn]].IsPlaying = false;
                _remainingPlayers--;
                ((PokerInfo) PlayerInfos[Order[CurrentTurn]]).ToggleBid(false, Order[CurrentTurn]);
            }
        }

        /// <summary>
        /// Console commands: args[0] is the verb, args[1] a name matched to the first seat with
        /// that name, and args[2] an amount read by int.Parse, which throws FormatException on
        /// non-numeric text.
        /// </summary>
        protected override void ExecuteCommandSpecial(params object[] args)
        {
            switch ((string) args[0])
            {
                case "new":
                    if (PhotonNetwork.IsMasterClient)
                        Start();
                    break;

                case "fold":
                    _inputCanvas.SetTurn(false);
                    PlayerAction(false, 0);
                    break;

                case "set":
                {
                    var p = Players.FindIndex(x => x != null && x.Name == (string) args[1]);
                    if (p != -1)
                    {
                        ((PokerPlayer) Players[p]).Tokens = int.Parse((string) args[2]);
                        ((PokerInfo) PlayerInfos[p]).UpdateTokens(((PokerPlayer) Players[p]).Tokens);
                    }

                    break;
                }

                case "add":
                {
                    var p = Players.FindIndex(x => x != null && x.Name == (string) args[1]);
                    if (p != -1)
                    {
                        ((PokerPlayer) Players[p]).Tokens += int.Parse((string) args[2]);
                        ((PokerInfo) PlayerInfos[p]).UpdateTokens(((PokerPlayer) Players[p]).Tokens);
                    }

                    break;
                }

                case "remove":
                {
                    var p = Players.FindIndex(x => x != null && x.Name == (string) args[1]);
                    if (p != -1)
                    {
                        ((PokerPlayer) Players[p]).Tokens -= int.Parse((string) args[2]);
                        // Stacks are floored at zero.
                        if (((PokerPlayer) Players[p]).Tokens < 0)
                            ((PokerPlayer) Players[p]).Tokens = 0;
                        ((PokerInfo) PlayerInfos[p]).UpdateTokens(((PokerPlayer) Players[p]).Tokens);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Picks the next street from which board slots are still empty. It returns true only once
        /// all five cards are out and the showdown has started, which tells NextTurn to stop.
        /// </summary>
        private bool Reveal()
        {
            if (_river[0] == null)
                StartCoroutine(PlaceMiddleCards(0));
            else if (_river[3] == null)
                StartCoroutine(PlaceMiddleCards(1));
            else if (_river[4] == null)
                StartCoroutine(PlaceMiddleCards(2));
            else
            {
                StartCoroutine(RevealAll());
                return true;
            }

            return false;
        }

        /// <summary>
        /// State 0 deals three cards, state 1 the fourth and state 2 the fifth. Each card is placed
        /// face down and revealed a second later; board x positions run from -52 to 88 in steps of
        /// 35.
        /// </summary>
        private IEnumerator PlaceMiddleCards(int state)
        {
            switch (state)
            {
                case 0:
                    for (var i = 0; i < 3; i++)
                    {
                        yield return new WaitForSeconds(0.25f);
                        _river[i] = NewCard(Deck.Pop(), new Vector2(i == 0 ? -52 : i == 1 ? -17 : 18, 0), 0);
                    }

                    yield return new WaitForSeconds(1f);
                    _river[0].Reveal();
                    _river[1].Reveal();
                    _river[2].Reveal();
                    break;

                case 1:
                    yield return new WaitForSeconds(0.5f);
                    _river[3] = NewCard(Deck.Pop(), new Vector2(53, 0), 0);
                    yield return new WaitForSeconds(1f);
                    _river[3].Reveal();
                    break;

                case 2:
                    yield return new WaitForSeconds(0.5f);
                    _river[4] = NewCard(Deck.Pop(), new Vector2(88, 0), 0);
                    yield return new WaitForSeconds(1f);
                    _river[4].Reveal();
                    break;
            }
        }

        /// <summary>
        /// Shows the hole cards of players still in, then asks HandCheck for the winner indices.
        /// HandCheck also fills bestHands, which DeclareWinner indexes by seat.
        /// </summary>
        private IEnumerator RevealAll()
        {
            foreach (var player in Players)
                if (player != null && player.IsPlaying)
                {
                    player.Hand[0].Reveal();
                    player.Hand[1].Reveal();
                }

            var bestHands = new List<HandCheck.HandCode>();
            var winners = HandCheck.CheckWinner(Players, _river, bestHands);
            yield return new WaitForSeconds(1);
            DeclareWinner(winners, bestHands);
        }

        /// <summary>
        /// Starts a betting street. Turn and first player go back to Order index 0 and nothing is
        /// owed; Paid resets for every seat, so bids compare within this street only.
        /// </summary>
        private void NewTurn()
        {
            _firstPlayer = 0;
            CurrentTurn = 0;
            _inputCanvas.LastBid = 50;
            _currentBid = 0;

            foreach (var i in Order)
            {
                ((PokerPlayer) Players[i]).Paid = 0;

                if (Players[i].IsPlaying)
                    ((PokerInfo) PlayerInfos[i]).UpdateBid(0, i);
            }
        }

        /// <summary>
        /// Input limits come from the current bid and the acting player's stack.
        /// </summary>
        private void EnableTurn()
        {
            PlayerInfos[Order[CurrentTurn]].PlayTurnSound();

            _inputCanvas.SetTurn(true);
            _inputCanvas.SetBidLimits(_currentBid, (PokerPlayer) Players[Order[CurrentTurn]]);
        }

        /// <summary>
        /// Sent to all clients, so each one runs PlayerAction with the same flag and amount.
        /// </summary>
        public void OnClick_EndTurn(bool bidding)
        {
            _inputCanvas.SetTurn(false);
            PhotonView.RPC("PlayerAction", RpcTarget.All, new object[] {bidding, _inputCanvas.GetBid()});
        }

        /// <summary>
        /// Takes at most the player's stack, so a short stack goes all in. Example: 30 tokens
        /// against 100 pays 30 and leaves 0, after which NextTurn skips the seat.
        /// </summary>
        private void Bid(int player, int amount)
        {
            if (((PokerPlayer) Players[player]).Tokens < amount)
                amount = ((PokerPlayer) Players[player]).Tokens;

            ((PokerPlayer) Players[player]).Tokens -= amount;
            ((PokerPlayer) Players[player]).Paid += amount;
            ((PokerInfo) PlayerInfos[player]).UpdateTokens(((PokerPlayer) Players[player]).Tokens);
            ((PokerInfo) PlayerInfos[player]).UpdateBid(((PokerPlayer) Players[player]).Paid, player);
            _pot += amount;
            PotText.text = "Current Pot : " + FormatNum.Format((uint) _pot) + " Tokens";
        }

        /// <summary>
        /// Each winner gets _pot / winners.Count by integer division, e.g. 1000 split two ways is
        /// 500 each. With no hand list only the first winner shows Unknown; otherwise every seated
        /// player's best hand replaces its bid label.
        /// </summary>
        public void DeclareWinner(List<int> winners, List<HandCheck.HandCode> best)
        {
            foreach (var win in winners)
            {
                Debug.Log(Players[win].Name);
                ((PokerPlayer) Players[win]).Tokens += _pot / winners.Count;
                ((PokerInfo) PlayerInfos[win]).UpdateTokens(((PokerPlayer) Players[win]).Tokens);
                ((PokerInfo) PlayerInfos[win]).ToggleWinner(true);
            }

            if (best.Count == 0)
                ((PokerInfo) PlayerInfos[winners[0]]).ShowBest(Unknown);
            else
                for (var i = 0; i < Players.Count; i++)
                    if (Players[i] != null)
                    {
                        ((PokerInfo) PlayerInfos[i]).ShowBest(best[i]);
                    }

            // Snapshot taken after the payout, so a later rejoin keeps these results.
            foreach (var player in Players)
                if (player != null)
                    ((PokerPlayer) player).TurnTokens = ((PokerPlayer) player).Tokens;

            _pot = 0;
            PotText.text = "Current Pot : 0 Tokens";

            // Only the master's input canvas starts the next hand.
            if (PhotonNetwork.IsMasterClient)
                _inputCanvas.NewGame();
        }

        /// <summary>
        /// Reached when only one player still has tokens; only the master sees the next-game
        /// button.
        /// </summary>
        private void CelebrateWinner()
        {
            _endGameCanvas.SetActive(true);
            _gameWinnerText.text = Players.Find(x => x != null && x.IsPlaying).Name + " has won!";

            if (PhotonNetwork.IsMasterClient)
                _nextGameButton.gameObject.SetActive(true);
        }

        public void OnClick_RestartGame()
        {
            _nextGameButton.gameObject.SetActive(false);

            if (PhotonNetwork.IsMasterClient)
                Start();
        }

        [PunRPC]
        public void SetTokens(int[] tokens)
        {
            for (var i = 0; i < tokens.Length; i++)
            {
                ((PokerPlayer) Players[i]).Tokens = tokens[i];
                ((PokerPlayer) Players[i]).TurnTokens = tokens[i];
                ((PokerInfo) PlayerInfos[i]).UpdateTokens(tokens[i]);
            }

            _uIds.Clear();
            _tokens.Clear();
            NewGame();
        }

        /// <summary>
        /// Every client resets its input. The master saves each seat's Uid and TurnTokens, then
        /// restarts, so CheckJoin can return the stacks by Uid after the seats are reshuffled.
        /// </summary>
        protected override void PlayerEnteredRoom(Player otherPlayer)
        {
            Debug.Log(otherPlayer.NickName);
            NewPlayer = true;
            _inputCanvas.ResetInput();
            
            if (!PhotonNetwork.IsMasterClient) return;
            
            foreach (var player in Players)
                if (player != null)
                {
                    _uIds.Add(player.Uid);
                    _tokens.Add(((PokerPlayer) player).TurnTokens);
                }

            Start();
        }

        protected override void JoinedRoom() { NewPlayer = true; }

        protected override void PlayerLeftRoom(Player otherPlayer)
        {
            StartCoroutine(WaitForInit(otherPlayer));
        }

        /// <summary>
        /// Waits until no new-player setup is pending, then removes the leaving seat and rewrites
        /// the turn indices that point into Order.
        /// </summary>
        private IEnumerator WaitForInit(Player otherPlayer)
        {
            while (NewPlayerWait)
                yield return new WaitForFixedUpdate();

            // With two entries in Order, this departure would leave a single player, so this
            // client leaves the room too.
            if (Order.Count == 2 && PhotonNetwork.InRoom)
            {
                PhotonNetwork.LeaveRoom();
                yield break;
            }

            var leaving = Players.FindIndex(x => x != null && x.Uid == otherPlayer.UserId);
            if (leaving == -1) yield break;

            var order = Order.FindIndex(x => x == leaving);
            if (order == -1) yield break;

            // The leaver held the dealer slot at the end of Order, so the marker passes to the
            // slot before it.
            if (order == Order.Count - 1)
            {
                ((PokerInfo) PlayerInfos[Order[order]]).ToggleDealer(false);
                ((PokerInfo) PlayerInfos[Order[order - 1]]).ToggleDealer(true);
            }

            Debug.Log("Found leaving");
            if (Players[leaving].IsPlaying)
                _remainingPlayers--;
            Players[leaving].ClearPlayer();
            PlayerInfos[leaving].Remove();
            Players[leaving] = null;
            Order.RemoveAt(order);

            // Removing an entry shifts later Order indices down by one. If the leaver was both
            // acting and first, _isFirstTurn stops NextTurn from closing the round on the seat
            // that slides in. If the acting seat is now the last slot, this applies the
            // end-of-pass step NextTurn never ran for it.
            if (order < _firstPlayer)
                _firstPlayer--;
            else if (order == CurrentTurn && order == _firstPlayer)
                _isFirstTurn = true;
            else if (order > CurrentTurn && CurrentTurn == Order.Count - 1)
                _isFirstTurn = false;
            // Keeps _firstPlayer in range when it pointed past the new end. Example: four entries,
            // first at 3, slot 3 leaves, so 3 % 3 = 0.
            _firstPlayer %= Order.Count;

            if (order < CurrentTurn)
                CurrentTurn--;
            else if (order == CurrentTurn)
            {
                // Steps back one so that NextTurn advances to the seat that took the leaver's
                // slot.
                CurrentTurn = CurrentTurn == 0 ? Order.Count - 1 : CurrentTurn - 1;
                StartCoroutine(NextTurn());
            }
            
        }

        /// <summary>
        /// The new master gets the console and, if a game has ended, the restart button.
        /// </summary>
        protected override void MasterLeftRoom(Player newMaster)
        {
            if (newMaster.UserId == PhotonNetwork.LocalPlayer.UserId)
            {
                _inputCanvas.MasterConsole.SetActive(true);
                if (_endGameCanvas.activeSelf)
                    _nextGameButton.gameObject.SetActive(true);
            }
        }
    }
}
