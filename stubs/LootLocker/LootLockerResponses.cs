// Plain stand-in for the LootLocker SDK's response types (LootLocker.Requests), shaped as the game's scripts read them.
namespace LootLocker.Requests
{
    /// <summary>
    /// Only success, statusCode and Error are carried, while the SDK's LootLockerResponse also
    /// holds the raw response text and more.
    /// </summary>
    public class LootLockerResponse
    {
        public bool success;
        public int statusCode;
        public string Error;
    }

    public class LootLockerSessionResponse : LootLockerResponse
    {
        public int player_id;
    }

    public class LootLockerGuestSessionResponse : LootLockerSessionResponse { }

    public class LootLockerWhiteLabelSignupResponse : LootLockerResponse { }

    public class LootLockerWhiteLabelLoginAndStartSessionResponse : LootLockerResponse
    {
        public LootLockerSessionResponse SessionResponse;
    }

    public class PlayerNameResponse : LootLockerResponse
    {
        public string name;
    }

    public class LootLockerPayload
    {
        public string key;
        public string value;
    }

    public class LootLockerGetPersistentSingle : LootLockerResponse
    {
        public LootLockerPayload payload;
    }

    public class LootLockerGetPersistentStoragResponse : LootLockerResponse { }

    public class LootLockerSubmitScoreResponse : LootLockerResponse
    {
        public int rank;
        public int score;
    }

    public class LootLockerGetMemberRankResponse : LootLockerSubmitScoreResponse { }

    public class LootLockerPlayer
    {
        public string name;
    }

    public class LootLockerLeaderboardMember
    {
        public int rank;
        public int score;
        public LootLockerPlayer player;
    }

    public class LootLockerGetScoreListResponse : LootLockerResponse
    {
        public LootLockerLeaderboardMember[] items;
    }

    public class LootLockerGMMessage
    {
        public string title;
        public string body;
    }

    public class GetMessagesResponse : LootLockerResponse
    {
        public LootLockerGMMessage[] messages;
    }
}
