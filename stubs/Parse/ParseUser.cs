// Stand-in for the Parse SDK (Parse.ParseUser): log-in and sign-up need the server and fail as offline, so no user is current.
using System.Threading.Tasks;

namespace Parse
{
    public class ParseUser : ParseObject
    {
        public static ParseUser CurrentUser { get; private set; }

        public static ParseQuery<ParseUser> Query
        {
            get { return new ParseQuery<ParseUser>(); }
        }

        public string Username
        {
            get { return ContainsKey("username") ? (string)this["username"] : null; }
            set { this["username"] = value; }
        }

        public string Password
        {
            set { this["password"] = value; }
        }

        public string Email
        {
            get { return ContainsKey("email") ? (string)this["email"] : null; }
            set { this["email"] = value; }
        }

        /// <summary>
        /// Does not change CurrentUser, unlike the Parse SDK, where a successful log-in makes the
        /// returned user current.
        /// </summary>
        public static Task<ParseUser> LogInAsync(string username, string password)
        {
            return ParseClient.Offline<ParseUser>();
        }

        public Task SignUpAsync()
        {
            return ParseClient.Offline<bool>();
        }

        public static void LogOut()
        {
            CurrentUser = null;
        }
    }
}
