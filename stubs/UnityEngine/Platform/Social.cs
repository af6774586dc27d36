// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Unity cannot be had here): a local sign-in and leaderboard service. Nobody is signed in and a login is cancelled unless the device has a Google Play account: "googlePlay" in accounts.json under Application.persistentDataPath, {"id": ..., "name": ...}, read when the game authenticates; reported scores are kept here and loaded back ranked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform _active;

        public static ISocialPlatform Active
        {
            get { return _active ?? (_active = new Local()); }
            set { _active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static ILeaderboard CreateLeaderboard() { return Active.CreateLeaderboard(); }

        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }

        // For the tests: another player of the service, a friend of the signed-in user or not.
        public static void AddPlayerForTest(string id, string userName, bool friend) { Local.AddPlayer(id, userName, friend); }

        // For the tests: a score reported by any player.
        public static void ReportScoreForTest(string userID, long score, string board) { Local.AddScore(userID, score, board); }

        // For the tests: nobody signed in, no players, no scores, the stand-in platform active.
        public static void ResetForTest()
        {
            Local.Clear();
            _active = null;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public enum UserScope { Global, FriendsOnly }

    public enum TimeScope { Today, Week, AllTime }

    public struct Range
    {
        public int from;
        public int count;

        public Range(int fromValue, int valueCount)
        {
            from = fromValue;
            count = valueCount;
        }
    }

    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        long value { get; }
        string userID { get; }
        int rank { get; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        UserScope userScope { get; set; }
        TimeScope timeScope { get; set; }
        Range range { get; set; }
        IScore localUserScore { get; }
        IScore[] scores { get; }
        void LoadScores(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
        ILeaderboard CreateLeaderboard();
        void ReportScore(long score, string board, Action<bool> callback);
    }

    // The stand-in service. Its state is shared by every instance, so a platform derived from it (or set as
    // Social.Active later) sees the same signed-in user and scores. Answers come at once, within the call.
    public class Local : ISocialPlatform
    {
        static readonly Dictionary<string, UserProfile> _players = new Dictionary<string, UserProfile>();
        static readonly HashSet<string> _friends = new HashSet<string>();
        static readonly List<Score> _reported = new List<Score>();
        static UserProfile _account;
        static bool _authenticated;

        readonly LocalUser _localUser = new LocalUser();

        public ILocalUser localUser { get { return _localUser; } }

        public ILeaderboard CreateLeaderboard() { return new Leaderboard(); }

        // The profiles of the known players among userIDs, in that order; nothing while nobody is signed in.
        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            var found = User == null ? new IUserProfile[0]
                : userIDs.Where(id => id != null && _players.ContainsKey(id)).Select(id => (IUserProfile)_players[id]).ToArray();
            if (callback != null) callback(found);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            var user = User;
            if (user != null) AddScore(user.id, score, board);
            if (callback != null) callback(user != null);
        }

        internal static UserProfile User { get { return _authenticated ? _account : null; } }

        internal static void Authenticate(Action<bool> callback)
        {
            var user = Accounts.Load().googlePlay;
            _account = user != null && !string.IsNullOrEmpty(user.id) ? Player(user.id, user.name) : null;
            _authenticated = _account != null;
            if (callback != null) callback(_authenticated);
        }

        // Each player's best score in the board's time scope (earlier first on a tie), ranked from 1 among the
        // players in its user scope (friends and the user himself for FriendsOnly); scores holds board.range of them.
        internal static void LoadScores(Leaderboard board, Action<bool> callback)
        {
            var user = User;
            board.scores = new IScore[0];
            board.localUserScore = null;
            if (user != null)
            {
                var since = board.timeScope == TimeScope.Today ? DateTime.Now.Date
                    : board.timeScope == TimeScope.Week ? DateTime.Now.AddDays(-7) : DateTime.MinValue;
                var ranked = _reported
                    .Where(s => s.leaderboardID == board.id && s.date >= since
                                && (board.userScope == UserScope.Global || s.userID == user.id || _friends.Contains(s.userID)))
                    .GroupBy(s => s.userID)
                    .Select(g => g.OrderByDescending(s => s.value).ThenBy(s => s.date).First())
                    .OrderByDescending(s => s.value).ThenBy(s => s.date).ThenBy(s => s.userID, StringComparer.Ordinal)
                    .Select((s, i) => new Score(s.leaderboardID, s.userID, s.value, s.date, i + 1))
                    .ToList();
                board.scores = ranked.Skip(Math.Max(board.range.from, 1) - 1).Take(Math.Max(board.range.count, 0)).ToArray();
                board.localUserScore = ranked.FirstOrDefault(s => s.userID == user.id);
            }
            if (callback != null) callback(user != null);
        }

        internal static void AddPlayer(string id, string userName, bool friend)
        {
            Player(id, userName);
            if (friend) _friends.Add(id);
            else _friends.Remove(id);
        }

        internal static void AddScore(string userID, long score, string board)
        {
            _reported.Add(new Score(board, userID, score, DateTime.Now, 0));
        }

        internal static void Clear()
        {
            _players.Clear();
            _friends.Clear();
            _reported.Clear();
            _account = null;
            _authenticated = false;
        }

        static UserProfile Player(string id, string userName)
        {
            UserProfile profile;
            if (!_players.TryGetValue(id, out profile)) _players[id] = profile = new UserProfile(id);
            profile.userName = userName;
            return profile;
        }
    }

    // The accounts on this device, as accounts.json in the data folder holds them (Facebook's too).
    [Serializable]
    class Accounts
    {
        public Account googlePlay;
        public Account facebook;

        internal static Accounts Load()
        {
            var file = Path.Combine(Application.persistentDataPath, "accounts.json");
            return File.Exists(file) ? JsonUtility.FromJson<Accounts>(File.ReadAllText(file)) : new Accounts();
        }
    }

    [Serializable]
    class Account
    {
        public string id;
        public string name;
        public List<Account> friends;
    }

    class UserProfile : IUserProfile
    {
        Texture2D _image;

        public UserProfile(string id) { this.id = id; }

        public string id { get; private set; }
        public string userName { get; internal set; }

        // The service's blank placeholder picture.
        public Texture2D image { get { return _image ?? (_image = new Texture2D { name = "avatar_" + id }); } }
    }

    class LocalUser : ILocalUser
    {
        public string id { get { var u = Local.User; return u == null ? "0" : u.id; } }
        public string userName { get { var u = Local.User; return u == null ? "" : u.userName; } }
        public Texture2D image { get { var u = Local.User; return u == null ? null : u.image; } }
        public bool authenticated { get { return Local.User != null; } }

        public void Authenticate(Action<bool> callback) { Local.Authenticate(callback); }
    }

    class Score : IScore
    {
        public Score(string leaderboardID, string userID, long value, DateTime date, int rank)
        {
            this.leaderboardID = leaderboardID;
            this.userID = userID;
            this.value = value;
            this.date = date;
            this.rank = rank;
        }

        public string leaderboardID { get; private set; }
        public string userID { get; private set; }
        public long value { get; private set; }
        public DateTime date { get; private set; }
        public int rank { get; private set; }
    }

    class Leaderboard : ILeaderboard
    {
        public string id { get; set; }
        public UserScope userScope { get; set; } = UserScope.Global;
        public TimeScope timeScope { get; set; } = TimeScope.AllTime;
        public Range range { get; set; } = new Range(1, 10);
        public IScore localUserScore { get; internal set; }
        public IScore[] scores { get; internal set; } = new IScore[0];

        public void LoadScores(Action<bool> callback) { Local.LoadScores(this, callback); }
    }
}
