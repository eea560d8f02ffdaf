// Stand-in for the social SDK's entry points (FB, FBResult, FacebookDelegate and, in namespace
// Facebook, HttpMethod and OGActionType): sign-in, Graph API queries, app requests and feed
// posts, answered from the in-memory SocialGraph (SocialGraph.cs) in the JSON shape of the
// service. Callbacks run before the call returns. As the SDK does, the signed-in session is kept
// on the device (a file under persistentDataPath) and comes back with Init; Logout removes it.
using System;
using System.Collections.Generic;
using System.IO;
using Facebook;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public enum OGActionType
    {
        Send,
        AskFor
    }
}

public delegate void FacebookDelegate(FBResult result);

/// <summary>The answer to one call: the response text, or an error with the error body as text.</summary>
public class FBResult
{
    internal FBResult(string text, string error)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }
    /// <summary>Null when the call succeeded.</summary>
    public string Error { get; private set; }

    public override string ToString()
    {
        return string.IsNullOrEmpty(Error) ? Text : "Error: " + Error;
    }
}

public static class FB
{
    static bool s_Initialized;
    static string s_UserId;
    static string s_AccessToken;
    static Action<bool> s_OnHideUnity;
    /// <summary>The device's copy of the session: the user's id, token and name, a line each.</summary>
    static string s_SessionFile;

    /// <summary>Setting: the application id the game builds its links with.</summary>
    public static string AppId { get; set; } = string.Empty;

    public static bool IsInitialized
    {
        get { return s_Initialized; }
    }

    public static bool IsLoggedIn
    {
        get { return s_UserId != null; }
    }

    /// <summary>The signed-in user's id; empty when signed out.</summary>
    public static string UserId
    {
        get { return s_UserId ?? string.Empty; }
    }

    /// <summary>The signed-in session's token; empty when signed out.</summary>
    public static string AccessToken
    {
        get { return s_AccessToken ?? string.Empty; }
    }

    /// <summary>Readies the SDK with the session the device kept, if any, and calls
    /// onInitComplete. onHideUnity is told (false, then true) around each dialog the SDK shows
    /// over the game.</summary>
    public static void Init(Action onInitComplete, Action<bool> onHideUnity = null)
    {
        s_Initialized = true;
        s_OnHideUnity = onHideUnity;
        s_SessionFile = Path.Combine(Application.persistentDataPath, "facebook-session.txt");
        if (File.Exists(s_SessionFile))
        {
            string[] kept = File.ReadAllLines(s_SessionFile);
            // The graph lives as long as the process: it learns again of the user who signed in.
            if (SocialGraph.GetUser(kept[0]) == null)
            {
                SocialGraph.AddUser(kept[0], kept[2]);
            }
            s_UserId = kept[0];
            s_AccessToken = kept[1];
        }
        if (onInitComplete != null)
        {
            onInitComplete();
        }
    }

    /// <summary>Signs in the user SocialGraph.LoginUserId names (adding that user to the graph when
    /// it is new) and keeps the session on the device; fails when no user is named, as a cancelled
    /// sign-in does.</summary>
    public static void Login(string scope, FacebookDelegate callback)
    {
        if (!s_Initialized)
        {
            Fail(callback, "FB.Login called before FB.Init");
            return;
        }
        ShowDialog(false);
        string id = SocialGraph.LoginUserId;
        if (string.IsNullOrEmpty(id))
        {
            ShowDialog(true);
            Fail(callback, "Login cancelled: no user to sign in");
            return;
        }
        SocialGraph.User user = SocialGraph.GetUser(id);
        if (user == null)
        {
            user = SocialGraph.AddUser(id, string.IsNullOrEmpty(SocialGraph.LoginUserName) ? id : SocialGraph.LoginUserName);
        }
        user.UsesApp = true;
        s_UserId = id;
        // Graph tokens are opaque strings that expire; this one is built from the user id and a
        // fresh id, and it never expires.
        s_AccessToken = "token-" + id + "-" + SocialGraph.NewId();
        File.WriteAllLines(s_SessionFile, new[] { s_UserId, s_AccessToken, user.Name });
        ShowDialog(true);

        Dictionary<string, object> answer = new Dictionary<string, object>();
        answer["user_id"] = s_UserId;
        answer["access_token"] = s_AccessToken;
        answer["granted_scopes"] = scope ?? string.Empty;
        Succeed(callback, answer);
    }

    public static void Logout()
    {
        s_UserId = null;
        s_AccessToken = null;
        if (s_SessionFile != null && File.Exists(s_SessionFile))
        {
            File.Delete(s_SessionFile);
        }
    }

    /// <summary>A Graph API call for the signed-in user: GET "me" (with fields), "me/apprequests",
    /// "me/likes/PAGE"; POST "me/photos" (with a form); DELETE "/REQUEST_ID".</summary>
    public static void API(string query, HttpMethod method, FacebookDelegate callback, WWWForm formData = null)
    {
        if (!CheckSession(callback))
        {
            return;
        }
        string path = query ?? string.Empty;
        Dictionary<string, string> args = new Dictionary<string, string>();
        int mark = path.IndexOf('?');
        if (mark >= 0)
        {
            foreach (string pair in path.Substring(mark + 1).Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int eq = pair.IndexOf('=');
                string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                args[key] = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            path = path.Substring(0, mark);
        }
        string[] parts = path.Trim('/').Split('/');
        string fields;
        args.TryGetValue("fields", out fields);

        try
        {
            SocialGraph.User me = SocialGraph.GetUser(s_UserId);
            if (method == HttpMethod.GET && parts.Length == 1 && parts[0] == "me")
            {
                Succeed(callback, UserFields(me, ParseFields(string.IsNullOrEmpty(fields) ? "id,name" : fields)));
            }
            else if (method == HttpMethod.GET && parts.Length == 2 && parts[0] == "me" && parts[1] == "apprequests")
            {
                string limit;
                args.TryGetValue("limit", out limit);
                Succeed(callback, AppRequests(me, fields, limit));
            }
            else if (method == HttpMethod.GET && parts.Length == 3 && parts[0] == "me" && parts[1] == "likes")
            {
                List<object> data = new List<object>();
                if (me.Likes.Contains(parts[2]))
                {
                    Dictionary<string, object> page = new Dictionary<string, object>();
                    page["id"] = parts[2];
                    data.Add(page);
                }
                Dictionary<string, object> answer = new Dictionary<string, object>();
                answer["data"] = data;
                Succeed(callback, answer);
            }
            else if (method == HttpMethod.POST && parts.Length == 2 && parts[0] == "me" && parts[1] == "photos")
            {
                if (formData == null)
                {
                    throw new GraphException("(#324) Requires upload file");
                }
                SocialGraph.Photo photo = new SocialGraph.Photo();
                photo.Id = SocialGraph.NewId();
                photo.OwnerId = me.Id;
                photo.Form = formData.data;
                SocialGraph.AddPhoto(photo);
                Dictionary<string, object> answer = new Dictionary<string, object>();
                answer["id"] = photo.Id;
                Succeed(callback, answer);
            }
            else if (method == HttpMethod.DELETE && parts.Length == 1 && parts[0].Length > 0 && parts[0] != "me")
            {
                SocialGraph.Request request = SocialGraph.FindRequest(parts[0]);
                if (request == null)
                {
                    throw new GraphException("(#803) Some of the aliases you requested do not exist: " + parts[0]);
                }
                if (request.ToId != me.Id && request.FromId != me.Id)
                {
                    throw new GraphException("(#200) Permissions error");
                }
                SocialGraph.RemoveRequest(request);
                Dictionary<string, object> answer = new Dictionary<string, object>();
                answer["success"] = true;
                Succeed(callback, answer);
            }
            else
            {
                // Every path other than the few handled above fails here, whereas the Graph API
                // answers many more objects and edges.
                throw new GraphException("Unsupported " + method + " request: /" + path.Trim('/'));
            }
        }
        catch (GraphException e)
        {
            Fail(callback, e.Message);
        }
    }

    /// <summary>Sends a request to each of the users named in to; each addressee then finds it under
    /// me/apprequests until it is deleted. The request picker dialog is not available, so to must
    /// name the addressees.</summary>
    public static void AppRequest(string message, OGActionType? actionType, string objectId, string[] to, string data, string title, FacebookDelegate callback)
    {
        if (!CheckSession(callback))
        {
            return;
        }
        if (string.IsNullOrEmpty(message))
        {
            Fail(callback, "(#100) Param message must be non-empty");
            return;
        }
        if (actionType != null && string.IsNullOrEmpty(objectId))
        {
            Fail(callback, "(#100) An action type needs an object id");
            return;
        }
        if (to == null || to.Length == 0)
        {
            Fail(callback, "(#100) No recipients");
            return;
        }
        foreach (string id in to)
        {
            if (SocialGraph.GetUser(id) == null)
            {
                Fail(callback, "(#100) Unknown recipient: " + id);
                return;
            }
        }

        ShowDialog(false);
        string requestId = SocialGraph.NewId();
        List<object> sentTo = new List<object>();
        foreach (string id in to)
        {
            if (sentTo.Contains(id))
            {
                continue;
            }
            SocialGraph.Request request = new SocialGraph.Request();
            request.Id = requestId + "_" + id;
            request.FromId = s_UserId;
            request.ToId = id;
            request.Message = message;
            request.Title = title;
            request.Data = data;
            request.ObjectId = objectId;
            request.ActionType = actionType;
            SocialGraph.AddRequest(request);
            sentTo.Add(id);
        }
        ShowDialog(true);

        Dictionary<string, object> answer = new Dictionary<string, object>();
        answer["request"] = requestId;
        answer["to"] = sentTo;
        Succeed(callback, answer);
    }

    /// <summary>Posts a story to the feed of toId (the signed-in user's own when empty).</summary>
    public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, FacebookDelegate callback)
    {
        if (!CheckSession(callback))
        {
            return;
        }
        string target = string.IsNullOrEmpty(toId) ? s_UserId : toId;
        if (SocialGraph.GetUser(target) == null)
        {
            Fail(callback, "(#100) Unknown feed: " + target);
            return;
        }

        ShowDialog(false);
        SocialGraph.Post post = new SocialGraph.Post();
        post.Id = target + "_" + SocialGraph.NewId();
        post.FromId = s_UserId;
        post.ToId = target;
        post.Link = link;
        post.LinkName = linkName;
        post.LinkCaption = linkCaption;
        post.LinkDescription = linkDescription;
        post.Picture = picture;
        post.MediaSource = mediaSource;
        post.ActionName = actionName;
        post.ActionLink = actionLink;
        post.Reference = reference;
        SocialGraph.AddPost(post);
        ShowDialog(true);

        Dictionary<string, object> answer = new Dictionary<string, object>();
        answer["id"] = post.Id;
        Succeed(callback, answer);
    }

    // ---------------------------------------------------------------- answers

    class GraphException : Exception
    {
        public GraphException(string message) : base(message)
        {
        }
    }

    class Field
    {
        public string Name;
        /// <summary>Fields asked of each item, as in friends{name,picture}; null when none were named.</summary>
        public List<Field> Sub;
    }

    static bool CheckSession(FacebookDelegate callback)
    {
        if (!s_Initialized)
        {
            Fail(callback, "The SDK is not initialised: call FB.Init first");
            return false;
        }
        if (!IsLoggedIn || SocialGraph.GetUser(s_UserId) == null)
        {
            Fail(callback, "(#2500) An active access token must be used to query information about the current user.");
            return false;
        }
        return true;
    }

    static void ShowDialog(bool gameShown)
    {
        if (s_OnHideUnity != null)
        {
            s_OnHideUnity(gameShown);
        }
    }

    static void Succeed(FacebookDelegate callback, Dictionary<string, object> answer)
    {
        if (callback != null)
        {
            callback(new FBResult(Json.Serialize(answer), null));
        }
    }

    static void Fail(FacebookDelegate callback, string error)
    {
        if (callback != null)
        {
            Dictionary<string, object> body = new Dictionary<string, object>();
            Dictionary<string, object> details = new Dictionary<string, object>();
            details["message"] = error;
            body["error"] = details;
            callback(new FBResult(Json.Serialize(body), error));
        }
    }

    /// <summary>Reads a field list such as "friends{name,picture.width(130).height(130)},invitable_friends";
    /// modifiers (".width(130)") are read and not used.</summary>
    static List<Field> ParseFields(string text)
    {
        int index = 0;
        List<Field> fields = ParseFieldList(text, ref index);
        if (index < text.Length)
        {
            throw new GraphException("(#100) Syntax error in fields at character " + index + ": " + text);
        }
        return fields;
    }

    static List<Field> ParseFieldList(string text, ref int index)
    {
        List<Field> fields = new List<Field>();
        while (index < text.Length && text[index] != '}')
        {
            int start = index;
            while (index < text.Length && ".,{}()".IndexOf(text[index]) < 0)
            {
                index++;
            }
            Field field = new Field();
            field.Name = text.Substring(start, index - start).Trim();
            if (field.Name.Length == 0)
            {
                throw new GraphException("(#100) Syntax error in fields at character " + index + ": " + text);
            }
            while (index < text.Length && (text[index] == '.' || text[index] == '('))
            {
                if (text[index] == '(')
                {
                    int close = text.IndexOf(')', index);
                    if (close < 0)
                    {
                        throw new GraphException("(#100) Syntax error in fields: " + text);
                    }
                    index = close + 1;
                }
                else
                {
                    index++;
                    while (index < text.Length && ".,{}()".IndexOf(text[index]) < 0)
                    {
                        index++;
                    }
                }
            }
            if (index < text.Length && text[index] == '{')
            {
                index++;
                field.Sub = ParseFieldList(text, ref index);
                if (index >= text.Length || text[index] != '}')
                {
                    throw new GraphException("(#100) Syntax error in fields: " + text);
                }
                index++;
            }
            fields.Add(field);
            if (index < text.Length && text[index] == ',')
            {
                index++;
            }
        }
        return fields;
    }

    static Dictionary<string, object> UserFields(SocialGraph.User user, List<Field> fields)
    {
        Dictionary<string, object> answer = new Dictionary<string, object>();
        foreach (Field field in fields)
        {
            switch (field.Name)
            {
                case "id":
                    break;
                case "name":
                    answer["name"] = user.Name;
                    break;
                case "gender":
                    if (user.Gender != null)
                    {
                        answer["gender"] = user.Gender;
                    }
                    break;
                case "birthday":
                    if (user.Birthday != null)
                    {
                        answer["birthday"] = user.Birthday;
                    }
                    break;
                case "age_range":
                    Dictionary<string, object> range = AgeRange(user);
                    if (range != null)
                    {
                        answer["age_range"] = range;
                    }
                    break;
                case "picture":
                    // The Graph API gives a user without a photo its default silhouette picture,
                    // with is_silhouette true. This stub leaves picture out in that case, and sets
                    // is_silhouette to false whenever it has a url.
                    if (user.PictureUrl != null)
                    {
                        Dictionary<string, object> picture = new Dictionary<string, object>();
                        Dictionary<string, object> pictureData = new Dictionary<string, object>();
                        pictureData["url"] = user.PictureUrl;
                        pictureData["is_silhouette"] = false;
                        picture["data"] = pictureData;
                        answer["picture"] = picture;
                    }
                    break;
                case "friends":
                case "invitable_friends":
                    // Friends who use the game are friends; the others can only be invited.
                    bool invitable = field.Name == "invitable_friends";
                    List<Field> friendFields = field.Sub ?? ParseFields(invitable ? "id,name,picture" : "id,name");
                    List<object> data = new List<object>();
                    foreach (string friendId in user.Friends)
                    {
                        SocialGraph.User friend = SocialGraph.GetUser(friendId);
                        // The Graph API gives each invitable friend an invite token as its id,
                        // usable only for app requests. This stub puts the friend's own user id
                        // there, so that id also works for the other calls here.
                        if (friend != null && friend.UsesApp != invitable)
                        {
                            data.Add(UserFields(friend, friendFields));
                        }
                    }
                    Dictionary<string, object> list = new Dictionary<string, object>();
                    list["data"] = data;
                    if (!invitable)
                    {
                        Dictionary<string, object> summary = new Dictionary<string, object>();
                        summary["total_count"] = user.Friends.Count;
                        list["summary"] = summary;
                    }
                    answer[field.Name] = list;
                    break;
                default:
                    // Only the fields named above are known. Fields the Graph API does answer,
                    // such as first_name or email, fail here as if they did not exist.
                    throw new GraphException("(#100) Tried accessing nonexisting field (" + field.Name + ")");
            }
        }
        answer["id"] = user.Id;
        return answer;
    }

    /// <summary>The age bracket from the birthday (MM/DD/YYYY), or null without one.</summary>
    static Dictionary<string, object> AgeRange(SocialGraph.User user)
    {
        if (user.Birthday == null)
        {
            return null;
        }
        string[] parts = user.Birthday.Split('/');
        int month, day, year;
        if (parts.Length != 3 || !int.TryParse(parts[0], out month) || !int.TryParse(parts[1], out day) || !int.TryParse(parts[2], out year))
        {
            return null;
        }
        DateTime today = DateTime.Today;
        int age = today.Year - year;
        if (today.Month < month || (today.Month == month && today.Day < day))
        {
            age--;
        }
        Dictionary<string, object> range = new Dictionary<string, object>();
        if (age < 18)
        {
            range["min"] = 13;
            range["max"] = 17;
        }
        else if (age < 21)
        {
            range["min"] = 18;
            range["max"] = 20;
        }
        else
        {
            range["min"] = 21;
        }
        return range;
    }

    static Dictionary<string, object> AppRequests(SocialGraph.User me, string fields, string limit)
    {
        List<Field> wanted = ParseFields(string.IsNullOrEmpty(fields) ? "id,from,to,message,data,object" : fields);
        int max = int.MaxValue;
        if (!string.IsNullOrEmpty(limit) && (!int.TryParse(limit, out max) || max < 0))
        {
            throw new GraphException("(#100) Invalid limit: " + limit);
        }
        List<object> data = new List<object>();
        foreach (SocialGraph.Request request in SocialGraph.RequestsTo(me.Id))
        {
            if (data.Count >= max)
            {
                break;
            }
            Dictionary<string, object> entry = new Dictionary<string, object>();
            foreach (Field field in wanted)
            {
                switch (field.Name)
                {
                    case "id":
                        entry["id"] = request.Id;
                        break;
                    case "from":
                        entry["from"] = Person(request.FromId);
                        break;
                    case "to":
                        entry["to"] = Person(request.ToId);
                        break;
                    case "message":
                        entry["message"] = request.Message;
                        break;
                    case "data":
                        if (request.Data != null)
                        {
                            entry["data"] = request.Data;
                        }
                        break;
                    case "object":
                        if (request.ObjectId != null)
                        {
                            Dictionary<string, object> obj = new Dictionary<string, object>();
                            obj["id"] = request.ObjectId;
                            entry["object"] = obj;
                        }
                        break;
                    default:
                        throw new GraphException("(#100) Tried accessing nonexisting field (" + field.Name + ")");
                }
            }
            data.Add(entry);
        }
        // Only data is returned. The Graph API also adds a paging object with a link to the next
        // page when items remain past limit; here the items past limit are dropped and cannot be
        // reached.
        Dictionary<string, object> answer = new Dictionary<string, object>();
        answer["data"] = data;
        return answer;
    }

    static Dictionary<string, object> Person(string id)
    {
        SocialGraph.User user = SocialGraph.GetUser(id);
        Dictionary<string, object> person = new Dictionary<string, object>();
        person["id"] = id;
        person["name"] = user != null ? user.Name : string.Empty;
        return person;
    }
}
