// Stand-in for Firebase Authentication (Firebase.Auth): accounts by email and password, kept in memory.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public class FirebaseUser
    {
        internal string password;
        public string Email { get; internal set; }
        public string UserId { get; internal set; }
        public string DisplayName { get; internal set; } = "";
    }

    public class AuthResult
    {
        public FirebaseUser User { get; internal set; }
    }

    public class FirebaseAuth
    {
        readonly Dictionary<string, FirebaseUser> users = new Dictionary<string, FirebaseUser>();
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();
        public FirebaseUser CurrentUser { get; private set; }
        /// <summary>Raised when the signed-in user changes.</summary>
        public event EventHandler StateChanged;

        public Task<AuthResult> CreateUserWithEmailAndPasswordAsync(string email, string password)
        {
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                return Task.FromException<AuthResult>(new Exception("An email address and a password must be given."));
            if (users.ContainsKey(email))
                return Task.FromException<AuthResult>(new Exception("The email address is already in use by another account."));
            var user = users[email] = new FirebaseUser { Email = email, UserId = Guid.NewGuid().ToString("N"), password = password };
            return SignIn(user);
        }

        public Task<AuthResult> SignInWithEmailAndPasswordAsync(string email, string password) =>
            email != null && users.TryGetValue(email, out var user) && user.password == password
                ? SignIn(user)
                : Task.FromException<AuthResult>(new Exception("The email address or the password is wrong."));

        Task<AuthResult> SignIn(FirebaseUser user)
        {
            SetUser(user);
            return Task.FromResult(new AuthResult { User = user });
        }

        public void SignOut() => SetUser(null);

        void SetUser(FirebaseUser user)
        {
            if (user == CurrentUser) return;
            CurrentUser = user;
            StateChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
