/*
 * Runs email and password registration, sign-in and sign-out against the FirebaseManager's auth
 * object and mirrors its current user in a local field. Firebase task results arrive in
 * ContinueWith callbacks, so they are passed back through flags: a captured local for Register and
 * FirebaseManager.check_login for Login. Update polls for a changed user every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Auth;


public class LoginManager : MonoBehaviour
{
    [SerializeField] private Text LoginTextWarn;

    
    public FirebaseUser user;
    public int check_login;
    private FirebaseManager firebaseManager;    

    void Start()
    {
        // FirebaseManager.Instance must already be set, so its Awake has to run before this Start.
        firebaseManager = FirebaseManager.Instance;
        user = FirebaseManager.Instance.user;
    }

    // Update is called once per frame
    void Update()
    {
        // Compares against the manager's cached user but copies from auth.CurrentUser.
        if(firebaseManager.user != user)
        {
            user = firebaseManager.auth.CurrentUser;
            if (user != null) 
            {
                Debug.LogFormat("firebaseManager.user = {0}", user);
            }
        }
        
    }

    /// <summary>
    /// On success no flag is set here; the wait ends once FirebaseManager's auth handler records
    /// the new user.
    /// </summary>
    public IEnumerator Register(string email, string password)
    {
        Debug.LogFormat("email:{0}", email);
        bool failed = false;
        firebaseManager.auth.CreateUserWithEmailAndPasswordAsync(email, password).ContinueWith(task =>
        {
            // The callback only sets the captured flag and logs, since a ContinueWith continuation
            // is not tied to Unity's main thread.
            if (task.IsCanceled)
            {
                Debug.Log("註冊失敗！(IsCanceled)");
                failed = true;
            }
            else if (task.IsFaulted)
            {
                Debug.LogFormat("註冊失敗！(信箱已使用)\n{0}", task.Exception.InnerException.Message);
                failed = true;
            }
            else
            {

                AuthResult result = task.Result;
                Debug.LogFormat("註冊成功 : {0} ({1})", result.User.DisplayName, result.User.UserId);


            }
        });
        // failed is captured by the lambda, so setting it inside the callback ends this wait.
        yield return new WaitUntil(() => firebaseManager.user != null || failed);

    }

    public void Login(string email, string password)
    {
        // Reset to pending first, so a result from an earlier attempt is not read as this one's.
        firebaseManager.check_login = 0;
        firebaseManager.auth.SignInWithEmailAndPasswordAsync(email, password).ContinueWith(task =>
        {
            if (task.IsCanceled)
            {
                Debug.Log("登入失敗！(IsCanceled)");
                firebaseManager.check_login = -1;
            }
            else if (task.IsFaulted)
            {
                Debug.Log("登入失敗！(IsFaulted)");
                firebaseManager.check_login = -1;
            }
            else if (task.IsCompleted)
            {
                Debug.Log("登入成功！");

                firebaseManager.check_login = 1;

            }

        });

    }
    public void Logout()
    {
        firebaseManager.auth.SignOut();
        LoginTextWarn.text = "";
    }

    
    /// <summary>
    /// Same check as Update, in the signature of an auth StateChanged handler.
    /// </summary>
    private void AuthStasteChanged(object sender, System.EventArgs eventArgs)
    {
        Debug.Log("auth state change");
        if (firebaseManager.auth.CurrentUser != user)
        {
            user = firebaseManager.auth.CurrentUser;
            if (user != null)
            {
                Debug.LogFormat("firebaseManager.user = {0}", user);
            }
        }
    }

    
}
