/*
 * Keeps the one scene-surviving owner of Firebase authentication and of the current Character, and
 * exposes the player's data to the other scripts. When the signed-in user changes, it creates a
 * Character for that user id and loads it from the user service, unless doing_Reg is set, in which
 * case Register_User creates and adds the record itself. Update_DB_User changes one field, posts
 * the record and reloads it. The getters read Player directly, so callers check get_PlayerState
 * first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Auth;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
public class FirebaseManager : MonoBehaviour
{
  
    Character Player;
    public FirebaseAuth auth;
    public FirebaseUser user;
    /// <summary>
    /// Login outcome written by LoginManager.Login: 0 pending, 1 success, -1 failure; StartMenu
    /// waits for it to become nonzero.
    /// </summary>
    public int check_login;
    /// <summary>
    /// Set by StartMenu during registration so that the sign-in which follows account creation does
    /// not try to load a record that has not been added yet.
    /// </summary>
    public bool doing_Reg;

    public static FirebaseManager Instance { get; private set; } 

    // Start is called before the first frame update
    void Start()
    {
        check_login = 0;
        auth = FirebaseAuth.DefaultInstance;


        // The subscription is removed again in OnDestroy.
        auth.StateChanged += AuthStasteChanged;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    void Awake()
    {
        StartCoroutine(do_Awake());

    }


    /// <summary>
    /// The first instance claims Instance and survives scene loads; any later copy, such as one in
    /// a reloaded scene, destroys its own object.
    /// </summary>
    IEnumerator do_Awake()
    {
        
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
            Debug.LogFormat("Destroy 畫面{0} 的FirebaseManager", SceneManager.GetActiveScene().name);
        }
        yield return null;
    }
    
    private void AuthStasteChanged(object sender,System.EventArgs eventArgs)
    {
        // The event fires on any auth state change; comparing with the cached user skips events
        // that leave the account the same.
        if (auth.CurrentUser != user)
        {
            user = auth.CurrentUser;
            
            if (user != null)
            {
                Debug.LogFormat("Login - {0}", user.Email);
                if (!doing_Reg)
                {
                    Player = new Character(user.UserId);
                    StartCoroutine(Player.Update_Local_User());
                }
                
            }
            else
            {
                // Dropping Player on sign-out makes get_PlayerState return false.
                Player = null;
            }
            
            
        }
    }
    
    /// <summary>
    /// With the default arguments the else branch runs, ok is false and nothing is sent; level and
    /// exp values must be integer text or int.Parse throws.
    /// </summary>
    public IEnumerator Update_DB_User(string item =null, string value = null)
    {
        bool ok = true;
        if (item == "name")
        {
            Player.name = value;
        }
        else if (item == "level")
        {
            Player.level = int.Parse(value);
        }
        else if (item == "exp")
        {
            Player.exp = int.Parse(value);
        }
        else
        {
            ok = false;
            Debug.Log("Update Error!");
        }
        Debug.Log(Player.__str__());
        Debug.Log(ok);
        if (ok)
        {
            // The reload after the POST makes the fields show what the service stored.
            yield return Player.Update_DB_User();
            yield return Player.Update_Local_User();
        }


    }
    

    /// <summary>
    /// Needs user already set by the auth handler; StartMenu calls this only after
    /// LoginManager.Register has seen a user. New records start at level 1 with 0 exp.
    /// </summary>
    public IEnumerator Register_User(string name)
    {

        Player = new Character(user.UserId, name, 1, 0);
        yield return new WaitUntil(() => Player != null);
        Debug.Log("Add_DB_User");
        yield return StartCoroutine(Player.Add_DB_User());

        yield return StartCoroutine(Player.Update_Local_User());

    }
    public void Update_Local_User()
    {
        if (Player == null || Player.get_Id() ==null)
        {
            Debug.Log("Update User Info Error！ No User！");
            return;
        }
        StartCoroutine(Player.Update_Local_User());

    }
    #region Play
    public void Start_Match_Game(string mode, string uid)         
    {
    }

    public void End_Match_Game(string uid)
    {
    }

    #endregion
    #region get 
    public int get_PlayerLevel()
    {
        return Player.level;
    }
    public int get_PlayerExp()
    {
        return Player.exp;
    }
    public string get_PlayerUid()
    {
        return Player.get_Id();
    }
    public string get_PlayerName()
    {
        return Player.name;
    }
    /// <summary>
    /// True only when a Character exists and its name has been filled by a load or by registration.
    /// </summary>
    public bool get_PlayerState()
    {
        if (Player == null)
        {
            return false;
        }
        else
        {
            if (Player.name == null)
            {
                return false;
            }
        }
        return true;
    }

    #endregion
    private void OnDestroy()
    {
        Debug.Log("Firebase Destroy");
        Player = null;
        if (auth != null)
        {
            // Unsubscribes and signs out, so destroying this object ends the Firebase session.
            auth.StateChanged -= AuthStasteChanged;
            auth.SignOut();
            auth = null;
        }


    }
}
