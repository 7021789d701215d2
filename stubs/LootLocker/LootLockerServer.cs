// Plain stand-in for the LootLocker backend: in-process server state behind the SDK stand-in. Host side, not the SDK.
using System.Collections.Generic;

namespace LootLocker.Requests
{
    public static class LootLockerServer
    {
        internal class Player
        {
            public int id;
            public string name;
            public readonly Dictionary<string, string> storage = new Dictionary<string, string>();
        }

        internal class Account
        {
            public string password;
            public Player player;
        }

        internal static readonly Dictionary<string, Account> s_Accounts = new Dictionary<string, Account>();
        internal static readonly List<Player> s_Players = new List<Player>();
        internal static readonly Dictionary<string, Dictionary<string, int>> s_Boards = new Dictionary<string, Dictionary<string, int>>();
        static readonly List<LootLockerGMMessage> s_Messages = new List<LootLockerGMMessage>();
        internal static Player s_Session, s_Guest;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() { UnityEngine.Host.OnBackendReset += Reset; }

        // Clears accounts, players, sessions, leaderboards and messages.
        public static void Reset()
        {
            s_Accounts.Clear();
            s_Players.Clear();
            s_Boards.Clear();
            s_Messages.Clear();
            s_Session = s_Guest = null;
        }

        // Publishes a game-master message that GetMessages returns from then on.
        public static void AddMessage(string _title, string _body)
        {
            s_Messages.Add(new LootLockerGMMessage { title = _title, body = _body });
        }

        internal static LootLockerGMMessage[] Messages => s_Messages.ToArray();

        internal static Player NewPlayer()
        {
            // Ids count up from 1 in creation order and start again at 1 after Reset, whereas the
            // service assigns its own.
            Player player = new Player { id = s_Players.Count + 1 };
            s_Players.Add(player);
            return player;
        }

        internal static Player FindPlayer(string _memberId)
        {
            return s_Players.Find(p => p.id.ToString() == _memberId);
        }
    }
}
