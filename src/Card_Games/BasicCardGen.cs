/*
 * Runs the shared flow of a networked card game and leaves each game's rules to a subclass. The
 * master client broadcasts the player ids, names and a seed, and every client builds its players
 * and turn order from them. A new game resets every client. The master then broadcasts a shuffle
 * seed, and each client builds the same deck and deals it with a timed coroutine before the turn
 * loop starts. Player moves arrive as RPCs. Clients stay in step only because each runs the same
 * calls in the same order with the same seeds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace Card_Games
{
    public abstract class BasicCardGen : MonoBehaviourPunCallbacks
    {
        /// <summary>
        /// Per-seat UI panels, indexed by the seat numbers stored in Order rather than by position
        /// in Order.
        /// </summary>
        public PlayerInfo[] PlayerInfos;
        [SerializeField] private Card _cardTemplate;

        protected PhotonView PhotonView;
        /// <summary>
        /// Indexed by seat; entries may be null, so the lookups here check for null before use.
        /// </summary>
        public readonly List<CardPlayer> Players = new List<CardPlayer>();
        /// <summary>
        /// Seat numbers in turn order; CurrentTurn indexes this list, so Order[CurrentTurn] is the
        /// seat whose turn it is.
        /// </summary>
        public List<int> Order = new List<int>();
        public int CurrentTurn;
        /// <summary>
        /// Card codes 0 to 51, plus 52 and 53 when Jokers is set; NewCard turns a code into a suit
        /// and value.
        /// </summary>
        public Stack<int> Deck = new Stack<int>();
        public int HandSize;
        public bool Jokers;
        public float DistributeSpeed = 0.2f;
        public bool NewPlayer;
        /// <summary>
        /// Set true while players are being set up or cards dealt, and false once the deal ends or
        /// the board needs no deal.
        /// </summary>
        public bool NewPlayerWait;

        /// <summary>
        /// Next Uid to give a card. It resets on each NewGame, so clients creating cards in the
        /// same order number them alike.
        /// </summary>
        private int _cardUid;

        private void Awake()
        {
            PhotonView = GetComponent<PhotonView>();
        }

        protected void Start()
        {
            // Only the master client starts the session; the other clients wait for its
            // InitPlayers call.
            if (!PhotonNetwork.IsMasterClient) return;

            var players = PhotonNetwork.PlayerList;
            // AllViaServer runs this on every client, the master included, with one shared seed so
            // their random draws agree.
            PhotonView.RPC("InitPlayers", RpcTarget.AllViaServer, players.Select(x => x.UserId).ToArray(),
                players.Select(x => x.NickName).ToArray(), System.Environment.TickCount);
        }

        [PunRPC]
        private void InitPlayers(string[] uidList, string[] nameList, int seed)
        {
            NewPlayerWait = true;
            // Stops a deal or turn loop still running from before, so it cannot act on the rebuilt
            // players.
            StopAllCoroutines();
            // Seeds UnityEngine.Random identically on every client.
            Random.InitState(seed);
            Players.ForEach(x => x?.ClearPlayer());
            Players.Clear();
            SpecialInit(uidList, nameList);
            // Keeps only seats that exist and hold a player; with 3 players and a max order of 0
            // to 5, seats 3, 4 and 5 are dropped.
            Order = GetMaxOrder().Where(s => s < Players.Count && Players[s] != null).ToList();
            CheckJoin();
        }

        [PunRPC]
        protected void NewGame()
        {
            NewGameSpecial();
            // Resets numbering before NewCards arrives, so the first card dealt gets Uid 0 on
            // every client.
            _cardUid = 0;
            // Only the master picks the shuffle seed; every client then shuffles with it.
            if (PhotonNetwork.IsMasterClient)
                PhotonView.RPC("NewCards", RpcTarget.AllViaServer, System.Environment.TickCount);
        }

        public void OnClick_NewGame()
        {
            PhotonView.RPC("NewGame", RpcTarget.AllViaServer);
        }

        [PunRPC]
        private void NewCards(int seed)
        {
            NewPlayerWait = true;
            var rng = new System.Random(seed);
            // Each card gets a random sort key from the shared seed, so all clients build the same
            // order. The Stack pushes cards in that order, so Pop yields the last shuffled card
            // first.
            Deck = new Stack<int>(Enumerable.Range(0, Jokers ? 54 : 52).OrderBy(_ => rng.Next()));

            // A true result means the game set up its board itself and skips the timed deal.
            if (InitBoardSpecial())
                NewPlayerWait = false;
            else
                StartCoroutine(Distribute());
        }

        private IEnumerator Distribute()
        {
            // Only seats whose player is still in the game receive cards, in turn order.
            var seats = Order.Where(s => Players[s] != null && Players[s].IsPlaying).ToList();
            // The TakeWhile check runs before each seat, so dealing stops as soon as the deck runs
            // out, even partway through a round.
            for (var k = 0; k < HandSize; k++)
                foreach (var s in seats.TakeWhile(_ => Deck.Count > 0))
                {
                    yield return new WaitForSeconds(DistributeSpeed);
                    // The slot index is seat times HandSize plus round; with HandSize 13, seat 2's
                    // fifth card (k 4) uses slot 30.
                    DistributeCardSpecial(NewCard(Deck.Pop(), GetPos(s * HandSize + k), GetRot(s * HandSize + k)), s);
                }

            NewPlayerWait = false;
            // Unless the game takes over after the deal, the first turn starts.
            if (!DistributeHandsSpecial())
                StartCoroutine(NextTurn());
        }

        protected Card NewCard(int card, Vector2 position, int rotation)
        {
            var c = Instantiate(_cardTemplate);
            // Codes below 52 split into suit (code / 13) and value (code % 13), so 27 gives suit 2
            // and value 1; codes 52 and 53 are jokers.
            c.Suit = card < 52 ? (ESuit) (card / 13) : ESuit.Jokers;
            c.Value = card < 52 ? (EValue) (card % 13) : EValue.Joker;
            c.Uid = _cardUid++;
            // Placed at the given offset from the world origin and not revealed.
            c.Move(position, rotation, Vector2.zero, false);
            return c;
        }

        [PunRPC]
        public void PlayerAction(params object[] args)
        {
            // Clears the acting seat's border before the action runs and the turn advances.
            PlayerInfos[Order[CurrentTurn]].ToggleTurnBorder(false);
            PlayerActionSpecial(args);
            StartCoroutine(NextTurn());
        }

        [PunRPC]
        private void ExecuteCommand(string[] args)
        {
            // The command word is matched without regard to case; the other words keep their case.
            args[0] = args[0].ToLower();
            // Only the master client acts on a kick, matching the nickname exactly; every client
            // still passes the command on below.
            if (args[0] == "kick" && PhotonNetwork.IsMasterClient)
            {
                var player = PhotonNetwork.PlayerList.FirstOrDefault(x => x.NickName == args[1]);
                if (player != null)
                    PhotonNetwork.CloseConnection(player);
            }

            ExecuteCommandSpecial(args);
        }

        /// <summary>
        /// Room callbacks are forwarded to the abstract hooks below.
        /// </summary>
        public override void OnPlayerEnteredRoom(Player newPlayer) { PlayerEnteredRoom(newPlayer); }

        public override void OnPlayerLeftRoom(Player otherPlayer) { PlayerLeftRoom(otherPlayer); }

        public override void OnJoinedRoom() { JoinedRoom(); }

        public override void OnMasterClientSwitched(Player newMasterClient) { MasterLeftRoom(newMasterClient); }

        /// <summary>
        /// Call order: InitPlayers runs SpecialInit, GetMaxOrder and CheckJoin; NewGame runs
        /// NewGameSpecial; NewCards runs InitBoardSpecial, then Distribute uses GetPos, GetRot and
        /// DistributeCardSpecial for each card and DistributeHandsSpecial once at the end.
        /// </summary>
        protected abstract void SpecialInit(string[] uidList, string[] nameList);
        protected abstract void CheckJoin();
        protected abstract void NewGameSpecial();
        protected abstract bool InitBoardSpecial();
        protected abstract List<int> GetMaxOrder();
        protected abstract void DistributeCardSpecial(Card card, int index);
        /// <summary>
        /// Returning true stops the base from starting NextTurn after the deal.
        /// </summary>
        protected virtual bool DistributeHandsSpecial() { return false; }
        protected abstract IEnumerator NextTurn();
        protected abstract Vector2 GetPos(int index);
        protected abstract int GetRot(int index);
        protected abstract void PlayerActionSpecial(params object[] args);
        protected abstract void ExecuteCommandSpecial(params object[] args);
        protected abstract void PlayerEnteredRoom(Player otherPlayer);
        protected abstract void PlayerLeftRoom(Player otherPlayer);
        protected abstract void JoinedRoom();
        protected abstract void MasterLeftRoom(Player newMaster);
    }
}
