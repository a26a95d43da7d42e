// Stand-in for the Facebook SDK for Unity (Facebook.Unity): init, login and logout, Graph API reads of
// the signed-in user and friends, app requests and feed shares. Sign-in is not rebuilt: nobody is
// logged in until a caller logs in, and a login succeeds only for the account a test sets in the
// stand-in-only FB.account (with its friends in FB.friends and FB.invitableFriends); otherwise it is
// cancelled. Dialogs are not shown: a request reaches the recipients it names, a request without
// recipients (the friend picker) is cancelled; answers come at once.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }
        IEnumerable<string> To { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; internal set; }
        public string TokenString { get; internal set; }
    }

    /// <summary>Stand-in only: a Facebook user as tests describe one.</summary>
    public class FacebookUser
    {
        public string id;
        public string first_name;
        public string last_name;
        public string gender;
        public string birthday;
        public string picture;

        internal JsonData toGraph()
        {
            var user = new JsonData();
            user["id"] = id;
            user["name"] = (first_name + " " + last_name).Trim();
            if (first_name != null) user["first_name"] = first_name;
            if (last_name != null) user["last_name"] = last_name;
            if (gender != null) user["gender"] = gender;
            if (birthday != null) user["birthday"] = birthday;
            if (picture != null)
            {
                user["picture"] = new JsonData();
                user["picture"]["data"] = new JsonData();
                user["picture"]["data"]["url"] = picture;
            }
            return user;
        }
    }

    public static class FB
    {
        private class Result : ILoginResult, IGraphResult, IAppRequestResult, IShareResult
        {
            public string Error { get; set; }
            public bool Cancelled { get; set; }
            public string RawResult { get; set; }
            public AccessToken AccessToken { get; set; }
            public string RequestID { get; set; }
            public IEnumerable<string> To { get; set; }
            public string PostId { get; set; }
        }

        private static int _lastId;

        /// <summary>Stand-in only: the account a login signs in; null (the default) cancels logins.</summary>
        public static FacebookUser account;

        /// <summary>Stand-in only: the account's friends who use the app.</summary>
        public static readonly List<FacebookUser> friends = new List<FacebookUser>();

        /// <summary>Stand-in only: the account's friends who can be invited (their ids are tokens).</summary>
        public static readonly List<FacebookUser> invitableFriends = new List<FacebookUser>();

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var result = new Result();
            if (!IsInitialized)
            {
                result.Error = "FB.Init has not been called";
            }
            else if (account == null)
            {
                result.Cancelled = true;
            }
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken { UserId = account.id, TokenString = "token-" + ++_lastId };
                result.AccessToken = AccessToken.CurrentAccessToken;
            }
            if (callback != null) callback(result);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// Reads "me", "me/friends", "me/invitable_friends" or a known user's id; the fields asked
        /// for are ignored: a user gives all it has.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            var result = new Result();
            string path = query.Split('?')[0].Trim('/');
            FacebookUser me = IsLoggedIn ? account : null;
            FacebookUser user = me == null || path == "me" ? me
                : new[] { me }.Concat(friends).Concat(invitableFriends).FirstOrDefault(u => u.id == path);
            if (me == null || method != HttpMethod.GET)
            {
                result.Error = "An active access token must be used";
            }
            else if (path == "me/friends" || path == "me/invitable_friends")
            {
                var list = new JsonData();
                list["data"] = new JsonData();
                list["data"].SetJsonType(JsonType.Array);
                foreach (var f in path == "me/friends" ? friends : invitableFriends) list["data"].Add(f.toGraph());
                result.RawResult = list.ToJson();
            }
            else if (user != null)
            {
                result.RawResult = user.toGraph().ToJson();
            }
            else
            {
                result.Error = "Unsupported get request: " + path;
            }
            if (callback != null) callback(result);
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            var result = new Result();
            if (!IsLoggedIn)
            {
                result.Error = "An active access token must be used";
            }
            else if (to == null || !to.Any())
            {
                result.Cancelled = true;
            }
            else
            {
                result.RequestID = (++_lastId).ToString();
                result.To = to.ToList();
            }
            if (callback != null) callback(result);
        }

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "",
            string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            var result = new Result();
            if (IsLoggedIn)
            {
                result.PostId = account.id + "_" + ++_lastId;
            }
            else
            {
                result.Error = "An active access token must be used";
            }
            if (callback != null) callback(result);
        }
    }
}
