// Stand-in for the social network behind the social SDK (FB): an in-memory graph of users, their
// friends, page likes, app requests, feed posts and photos. The host and the tests fill it and
// read it through these static members; FB (FB.cs) answers the game's calls from it.
using System.Collections.Generic;

namespace Facebook
{
    public static class SocialGraph
    {
        public class User
        {
            public string Id;
            public string Name;
            /// <summary>True for users of the game: they are listed as friends, the others as invitable friends.</summary>
            public bool UsesApp;
            /// <summary>Profile picture address; with none, answers leave the picture out.</summary>
            public string PictureUrl;
            /// <summary>"male" or "female"; with none, answers leave it out.</summary>
            public string Gender;
            /// <summary>Birthday as MM/DD/YYYY; with none, answers leave it and the age range out.</summary>
            public string Birthday;
            public readonly List<string> Friends = new List<string>();
            /// <summary>Ids of the pages the user likes.</summary>
            public readonly List<string> Likes = new List<string>();
        }

        /// <summary>One app request as its addressee receives it.</summary>
        public class Request
        {
            /// <summary>"{request}_{addressee id}", the id the addressee deletes it by.</summary>
            public string Id;
            public string FromId;
            public string ToId;
            /// <summary>Request kind the game reads back (its message field).</summary>
            public string Message;
            /// <summary>Text shown to the addressee.</summary>
            public string Title;
            public string Data;
            public string ObjectId;
            public OGActionType? ActionType;
        }

        public class Post
        {
            public string Id;
            public string FromId;
            /// <summary>The feed the post went to (the poster's own when no one was named).</summary>
            public string ToId;
            public string Link;
            public string LinkName;
            public string LinkCaption;
            public string LinkDescription;
            public string Picture;
            public string MediaSource;
            public string ActionName;
            public string ActionLink;
            public string Reference;
        }

        public class Photo
        {
            public string Id;
            public string OwnerId;
            /// <summary>The uploaded form as sent.</summary>
            public byte[] Form;
        }

        /// <summary>Setting: the user FB.Login signs in. With none, Login fails.</summary>
        public static string LoginUserId;
        /// <summary>Setting: the name given to the LoginUserId user when the graph does not hold it yet.</summary>
        public static string LoginUserName;

        static readonly Dictionary<string, User> s_Users = new Dictionary<string, User>();
        static readonly List<Request> s_Requests = new List<Request>();
        static readonly List<Post> s_Posts = new List<Post>();
        static readonly List<Photo> s_Photos = new List<Photo>();
        static long s_NextId = 1000;

        /// <summary>Adds a user, or renames the one with that id (and gives it the picture address
        /// when one is named); returns it for further settings.</summary>
        public static User AddUser(string id, string name, bool usesApp = true, string pictureUrl = null)
        {
            User user = GetUser(id);
            if (user == null)
            {
                user = new User();
                user.Id = id;
                s_Users[id] = user;
            }
            user.Name = name;
            user.UsesApp = usesApp;
            if (pictureUrl != null)
            {
                user.PictureUrl = pictureUrl;
            }
            return user;
        }

        /// <summary>The user with that id, or null.</summary>
        public static User GetUser(string id)
        {
            User user;
            if (id != null && s_Users.TryGetValue(id, out user))
            {
                return user;
            }
            return null;
        }

        /// <summary>Makes two known users friends of each other.</summary>
        public static void AddFriends(string id, string friendId)
        {
            User a = Require(id);
            User b = Require(friendId);
            if (a == b)
            {
                throw new System.ArgumentException("a user cannot befriend itself: " + id);
            }
            if (!a.Friends.Contains(friendId))
            {
                a.Friends.Add(friendId);
            }
            if (!b.Friends.Contains(id))
            {
                b.Friends.Add(id);
            }
        }

        /// <summary>Records that a known user likes a page.</summary>
        public static void AddLike(string id, string pageId)
        {
            User user = Require(id);
            if (!user.Likes.Contains(pageId))
            {
                user.Likes.Add(pageId);
            }
        }

        /// <summary>The requests waiting for a user, newest first.</summary>
        public static List<Request> RequestsTo(string id)
        {
            List<Request> list = new List<Request>();
            for (int i = s_Requests.Count - 1; i >= 0; i--)
            {
                if (s_Requests[i].ToId == id)
                {
                    list.Add(s_Requests[i]);
                }
            }
            return list;
        }

        /// <summary>Every feed post made, oldest first.</summary>
        public static List<Post> Posts
        {
            get { return new List<Post>(s_Posts); }
        }

        /// <summary>Every photo uploaded, oldest first.</summary>
        public static List<Photo> Photos
        {
            get { return new List<Photo>(s_Photos); }
        }

        /// <summary>Signs out and empties the graph and the settings.</summary>
        public static void Reset()
        {
            global::FB.Logout();
            s_Users.Clear();
            s_Requests.Clear();
            s_Posts.Clear();
            s_Photos.Clear();
            LoginUserId = null;
            LoginUserName = null;
        }

        // ---------------------------------------------------------------- used by FB

        internal static string NewId()
        {
            s_NextId++;
            return s_NextId.ToString();
        }

        internal static void AddRequest(Request request)
        {
            s_Requests.Add(request);
        }

        internal static Request FindRequest(string id)
        {
            return s_Requests.Find(r => r.Id == id);
        }

        internal static void RemoveRequest(Request request)
        {
            s_Requests.Remove(request);
        }

        internal static void AddPost(Post post)
        {
            s_Posts.Add(post);
        }

        internal static void AddPhoto(Photo photo)
        {
            s_Photos.Add(photo);
        }

        static User Require(string id)
        {
            User user = GetUser(id);
            if (user == null)
            {
                throw new System.ArgumentException("no such user: " + id);
            }
            return user;
        }
    }
}
