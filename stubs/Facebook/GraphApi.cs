// Stand-in for Facebook's Graph API (no network here): answers the GET queries the game sends (a user node's fields, the user's friends, a user's picture, the app's context with the friends using the app) from the stand-in user's data, in the Graph API's JSON shape; errors in the Graph API's error shape.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    sealed class GraphUser
    {
        public GraphUser(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public readonly string Id;
        public readonly string Name;
        public readonly List<GraphUser> Friends = new List<GraphUser>();
    }

    static class GraphApi
    {
        // me: the logged-in user, null when nobody is logged in.
        internal static FacebookResult Answer(string query, HttpMethod method, GraphUser me)
        {
            if (me == null)
                return Error("An active access token must be used to query information about the current user.", "OAuthException", 2500);

            var path = query ?? "";
            var args = new Dictionary<string, string>();
            var mark = path.IndexOf('?');
            if (mark >= 0)
            {
                foreach (var pair in path.Substring(mark + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var eq = pair.IndexOf('=');
                    if (eq < 0) args[Uri.UnescapeDataString(pair)] = "";
                    else args[Uri.UnescapeDataString(pair.Substring(0, eq))] = Uri.UnescapeDataString(pair.Substring(eq + 1));
                }
                path = path.Substring(0, mark);
            }
            var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            // Every method but GET gets an error here, while the Graph API also takes POST and
            // DELETE on many nodes and edges.
            if (method != HttpMethod.GET)
                return Error("(#100) Unsupported " + method.ToString().ToLowerInvariant() + " request.", "GraphMethodException", 100);
            if (segments.Length == 0 || segments.Length > 2)
                return Error("(#2500) Unknown path components: /" + path.Trim('/'), "OAuthException", 2500);

            string fieldList;
            var fields = args.TryGetValue("fields", out fieldList) ? Fields(fieldList) : new List<string>();

            if (segments[0] == "app")
                return segments.Length == 1 ? AppNode(me, fields) : NoField(segments[1], "Application");

            var user = segments[0] == "me" || segments[0] == me.Id ? me : me.Friends.FirstOrDefault(f => f.Id == segments[0]);
            if (user == null)
                return Error("(#803) Some of the aliases you requested do not exist: " + segments[0], "OAuthException", 803);
            if (segments.Length == 1) return UserNode(me, user, fields);
            if (segments[1] == "picture") return Picture(user, args);
            if (segments[1] == "friends") return user == me ? Reply(FriendList(me)) : NoFriendsAccess();
            return NoField(segments[1], "User");
        }

        static FacebookResult UserNode(GraphUser me, GraphUser user, List<string> fields)
        {
            var answer = new Dictionary<string, object>();
            foreach (var field in fields.Count == 0 ? new List<string> { "name", "id" } : fields)
            {
                if (field == "id") answer["id"] = user.Id;
                else if (field == "name") answer["name"] = user.Name;
                else if (field == "friends")
                {
                    if (user != me) return NoFriendsAccess();
                    answer["friends"] = FriendList(me);
                }
                else return NoField(field, "User");
            }
            answer["id"] = user.Id;
            return Reply(answer);
        }

        static FacebookResult AppNode(GraphUser me, List<string> fields)
        {
            var answer = new Dictionary<string, object>();
            foreach (var field in fields)
            {
                if (field == "context")
                    answer["context"] = new Dictionary<string, object> { { "friends_using_app", FriendList(me) } };
                else return NoField(field, "Application");
            }
            return Reply(answer);
        }

        // A blank picture of the size asked for (Facebook's small picture, 50x50, when none is given).
        static FacebookResult Picture(GraphUser user, Dictionary<string, string> args)
        {
            // Only width and height are read, so a type argument such as large is ignored here,
            // unlike the Graph API, where type picks the picture's size.
            var width = Size(args, "width");
            var height = Size(args, "height");
            width = width > 0 ? width : height > 0 ? height : 50;
            height = height > 0 ? height : width;
            return new FacebookResult(new Texture2D(width, height) { name = "picture_" + user.Id });
        }

        static int Size(Dictionary<string, string> args, string key)
        {
            string text;
            int value;
            return args.TryGetValue(key, out text) && int.TryParse(text, out value) && value > 0 ? value : 0;
        }

        static Dictionary<string, object> FriendList(GraphUser me)
        {
            // Every friend is listed and total_count is their number, unlike the Graph API, whose
            // friends edge lists only friends who also use the app while total_count counts all of
            // them.
            var data = me.Friends.Select(f => (object)new Dictionary<string, object> { { "name", f.Name }, { "id", f.Id } }).ToList();
            return new Dictionary<string, object>
            {
                { "data", data },
                { "summary", new Dictionary<string, object> { { "total_count", (long)data.Count } } }
            };
        }

        // The names in a fields list ("name,id,friends{name}" gives name, id, friends; modifiers are dropped).
        static List<string> Fields(string list)
        {
            var names = new List<string>();
            var depth = 0;
            var start = 0;
            for (var i = 0; i <= list.Length; i++)
            {
                if (i < list.Length && list[i] == '{') depth++;
                else if (i < list.Length && list[i] == '}') depth--;
                else if (i == list.Length || list[i] == ',' && depth == 0)
                {
                    var name = list.Substring(start, i - start).Trim();
                    var end = name.IndexOfAny(new[] { '{', '.' });
                    if (end >= 0) name = name.Substring(0, end);
                    if (name.Length > 0) names.Add(name);
                    start = i + 1;
                }
            }
            return names;
        }

        static FacebookResult NoField(string field, string nodeType)
        {
            return Error("(#100) Tried accessing nonexisting field (" + field + ") on node type (" + nodeType + ")", "OAuthException", 100);
        }

        static FacebookResult NoFriendsAccess()
        {
            return Error("(#200) Only the user's own friends can be read with this access token", "OAuthException", 200);
        }

        static FacebookResult Error(string message, string type, long code)
        {
            var error = new Dictionary<string, object> { { "message", message }, { "type", type }, { "code", code } };
            return Reply(new Dictionary<string, object> { { "error", error } });
        }

        static FacebookResult Reply(Dictionary<string, object> answer)
        {
            return new FacebookResult(MiniJSON.Json.Serialize(answer), false);
        }
    }
}
