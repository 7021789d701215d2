// Plain stand-in for the LootLocker SDK (LootLocker.Requests.LootLockerSDKManager): the calls the game makes, answered
// through the callback before the call returns, from the in-process LootLockerServer.
using System;
using System.Collections.Generic;
using System.Linq;
using Server = LootLocker.Requests.LootLockerServer;

namespace LootLocker.Requests
{
    public static class LootLockerSDKManager
    {
        static T Ok<T>(T _response) where T : LootLockerResponse
        {
            _response.success = true;
            _response.statusCode = 200;
            return _response;
        }

        static T Fail<T>(int _statusCode, string _error) where T : LootLockerResponse, new()
        {
            return new T { statusCode = _statusCode, Error = _error };
        }

        static bool NoSession<T>(Action<T> _onComplete) where T : LootLockerResponse, new()
        {
            if (Server.s_Session != null) return false;
            _onComplete(Fail<T>(401, "no active session"));
            return true;
        }

        /// <summary>
        /// This is true only while a session is open, whereas the SDK's CheckInitialized reports
        /// whether the SDK has been set up with its settings, whatever the session.
        /// </summary>
        public static bool CheckInitialized() => Server.s_Session != null;

        public static void WhiteLabelSignUp(string _email, string _password, Action<LootLockerWhiteLabelSignupResponse> _onComplete)
        {
            if (Server.s_Accounts.ContainsKey(_email))
            {
                _onComplete(Fail<LootLockerWhiteLabelSignupResponse>(400, "a user with this email already exists"));
                return;
            }
            Server.s_Accounts[_email] = new Server.Account { password = _password, player = Server.NewPlayer() };
            _onComplete(Ok(new LootLockerWhiteLabelSignupResponse()));
        }

        public static void WhiteLabelLoginAndStartSession(string _email, string _password, bool _rememberMe, Action<LootLockerWhiteLabelLoginAndStartSessionResponse> _onComplete)
        {
            if (!Server.s_Accounts.TryGetValue(_email, out Server.Account account) || account.password != _password)
            {
                _onComplete(Fail<LootLockerWhiteLabelLoginAndStartSessionResponse>(401, "wrong email or password"));
                return;
            }
            Server.s_Session = account.player;
            var session = Ok(new LootLockerSessionResponse { player_id = account.player.id });
            _onComplete(Ok(new LootLockerWhiteLabelLoginAndStartSessionResponse { SessionResponse = session }));
        }

        public static void StartGuestSession(Action<LootLockerGuestSessionResponse> _onComplete)
        {
            Server.s_Guest ??= Server.NewPlayer();
            Server.s_Session = Server.s_Guest;
            _onComplete(Ok(new LootLockerGuestSessionResponse { player_id = Server.s_Guest.id }));
        }

        public static void EndSession(Action<LootLockerSessionResponse> _onComplete)
        {
            if (NoSession(_onComplete)) return;
            Server.s_Session = null;
            _onComplete(Ok(new LootLockerSessionResponse()));
        }

        public static void GetPlayerName(Action<PlayerNameResponse> _onComplete)
        {
            if (NoSession(_onComplete)) return;
            _onComplete(Ok(new PlayerNameResponse { name = Server.s_Session.name }));
        }

        public static void SetPlayerName(string _name, Action<PlayerNameResponse> _onComplete)
        {
            if (NoSession(_onComplete)) return;
            Server.s_Session.name = _name;
            _onComplete(Ok(new PlayerNameResponse { name = _name }));
        }

        public static void GetSingleKeyPersistentStorage(string _key, Action<LootLockerGetPersistentSingle> _onComplete)
        {
            if (NoSession(_onComplete)) return;
            bool found = Server.s_Session.storage.TryGetValue(_key, out string value);
            _onComplete(Ok(new LootLockerGetPersistentSingle { payload = found ? new LootLockerPayload { key = _key, value = value } : null }));
        }

        public static void UpdateOrCreateKeyValue(string _key, string _value, Action<LootLockerGetPersistentStoragResponse> _onComplete)
        {
            if (NoSession(_onComplete)) return;
            Server.s_Session.storage[_key] = _value;
            _onComplete(Ok(new LootLockerGetPersistentStoragResponse()));
        }

        static Dictionary<string, int> Board(string _key)
        {
            if (!Server.s_Boards.TryGetValue(_key, out Dictionary<string, int> board))
                Server.s_Boards[_key] = board = new Dictionary<string, int>();
            return board;
        }

        static int Rank(Dictionary<string, int> _board, int _score) => 1 + _board.Values.Count(s => s > _score);

        public static void SubmitScore(string _memberId, int _score, string _leaderboardKey, Action<LootLockerSubmitScoreResponse> _onComplete)
        {
            if (NoSession(_onComplete)) return;
            string member = string.IsNullOrEmpty(_memberId) ? Server.s_Session.id.ToString() : _memberId;
            Dictionary<string, int> board = Board(_leaderboardKey);
            // The member's score is always overwritten here, even by a lower one, whereas a
            // LootLocker leaderboard can be set to keep the best score instead.
            board[member] = _score;
            _onComplete(Ok(new LootLockerSubmitScoreResponse { score = _score, rank = Rank(board, _score) }));
        }

        public static void GetMemberRank(string _leaderboardKey, string _memberId, Action<LootLockerGetMemberRankResponse> _onComplete)
        {
            if (NoSession(_onComplete)) return;
            Dictionary<string, int> board = Board(_leaderboardKey);
            var response = new LootLockerGetMemberRankResponse();
            if (board.TryGetValue(_memberId ?? "", out int score))
            {
                response.score = score;
                response.rank = Rank(board, score);
            }
            _onComplete(Ok(response));
        }

        public static void GetScoreList(string _leaderboardKey, int _count, int _after, Action<LootLockerGetScoreListResponse> _onComplete)
        {
            if (NoSession(_onComplete)) return;
            Dictionary<string, int> board = Board(_leaderboardKey);
            LootLockerLeaderboardMember[] items = board.OrderByDescending(kv => kv.Value).Skip(_after).Take(_count).Select(kv =>
            {
                Server.Player player = Server.FindPlayer(kv.Key);
                return new LootLockerLeaderboardMember
                {
                    score = kv.Value,
                    rank = Rank(board, kv.Value),
                    player = new LootLockerPlayer { name = player?.name }
                };
            }).ToArray();
            _onComplete(Ok(new LootLockerGetScoreListResponse { items = items }));
        }

        public static void GetMessages(Action<GetMessagesResponse> _onComplete)
        {
            if (NoSession(_onComplete)) return;
            _onComplete(Ok(new GetMessagesResponse { messages = Server.Messages }));
        }
    }
}
