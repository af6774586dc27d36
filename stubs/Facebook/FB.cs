// Stand-in for Facebook.Unity's FB API (the Facebook SDK cannot be had here): nobody is signed in and a login is cancelled unless the device has a Facebook account: "facebook" in accounts.json under Application.persistentDataPath, {"id": ..., "name": ..., "friends": [{"id": ..., "name": ...}]}, read at each login (friends are the user's friends who use the app); then the login succeeds and Graph calls answer from that user's data. Callbacks come when the current frame ends, never inside the call.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IAppInviteResult : IResult { }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public static class FB
    {
        static bool _initialized;
        static bool _loggedIn;
        static GraphUser _account;

        public static bool IsInitialized { get { return _initialized; } }

        public static bool IsLoggedIn { get { return _initialized && _loggedIn; } }

        public static void Init(InitDelegate onInitComplete = null)
        {
            FacebookCallbacks.Post(() =>
            {
                _initialized = true;
                if (onInitComplete != null) onInitComplete();
            });
        }

        public static void ActivateApp()
        {
            CheckInitialized();
            Debug.Log("[Facebook] App activated.");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        public static void LogOut()
        {
            CheckInitialized();
            _loggedIn = false;
            Debug.Log("[Facebook] Logged out.");
        }

        // The Graph answer is made when asked, from the user logged in at that moment.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            CheckInitialized();
            var result = GraphApi.Answer(query, method, IsLoggedIn ? _account : null);
            FacebookCallbacks.Post(() =>
            {
                if (callback != null) callback(result);
            });
        }

        public static class Mobile
        {
            // There is no friend picker here: the dialog is cancelled.
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                CheckInitialized();
                Debug.Log("[Facebook] App invite " + appLinkUrl + ": dialog cancelled.");
                var result = new FacebookResult(Json.Serialize(new Dictionary<string, object> { { "cancelled", true } }), true);
                FacebookCallbacks.Post(() =>
                {
                    if (callback != null) callback(result);
                });
            }
        }

        // For the tests: not initialized, no account, logged out, no callbacks pending.
        public static void ResetForTest()
        {
            _initialized = false;
            _loggedIn = false;
            _account = null;
            FacebookCallbacks.Clear();
        }

        static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            CheckInitialized();
            var account = Account();
            var answer = new Dictionary<string, object>();
            if (account != null)
            {
                answer["user_id"] = account.Id;
                answer["permissions"] = string.Join(",", permissions ?? Enumerable.Empty<string>());
            }
            else
            {
                answer["cancelled"] = true;
            }
            var result = new FacebookResult(Json.Serialize(answer), account == null);
            FacebookCallbacks.Post(() =>
            {
                if (account != null)
                {
                    _account = account;
                    _loggedIn = true;
                }
                Debug.Log(account != null ? "[Facebook] Logged in as " + account.Name + "." : "[Facebook] Login cancelled.");
                if (callback != null) callback(result);
            });
        }

        // The Facebook account on this device, null when accounts.json has none.
        static GraphUser Account()
        {
            var user = UnityEngine.SocialPlatforms.Accounts.Load().facebook;
            if (user == null || string.IsNullOrEmpty(user.id)) return null;
            var account = new GraphUser(user.id, user.name);
            if (user.friends != null) foreach (var friend in user.friends) account.Friends.Add(new GraphUser(friend.id, friend.name));
            return account;
        }

        static void CheckInitialized()
        {
            if (!_initialized) throw new NullReferenceException("Facebook object is not yet loaded.  Did you call FB.Init()?");
        }
    }

    sealed class FacebookResult : IGraphResult, ILoginResult, IAppInviteResult
    {
        public FacebookResult(string raw, bool cancelled)
        {
            RawResult = raw;
            Cancelled = cancelled;
            ResultDictionary = Json.Deserialize(raw) as Dictionary<string, object> ?? new Dictionary<string, object>();
            object error;
            if (ResultDictionary.TryGetValue("error", out error) && error is Dictionary<string, object>)
                Error = Convert.ToString(((Dictionary<string, object>)error)["message"]);
        }

        public FacebookResult(Texture2D texture) : this("", false) { Texture = texture; }

        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }
        public Texture2D Texture { get; private set; }
    }

    // Runs the SDK's callbacks on the main thread when the current frame ends (before the next frame's Update).
    static class FacebookCallbacks
    {
        static readonly Queue<Action> _queue = new Queue<Action>();
        static bool _hooked;

        internal static void Post(Action action)
        {
            if (!_hooked)
            {
                EngineLoop.FrameEnded += Run;
                _hooked = true;
            }
            _queue.Enqueue(action);
        }

        internal static void Clear() { _queue.Clear(); }

        static void Run()
        {
            for (var n = _queue.Count; n > 0 && _queue.Count > 0; n--)
            {
                var action = _queue.Dequeue();
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
