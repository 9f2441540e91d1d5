/*
 * Drives the main scene's UI: shows the PlayerManager's name, level, id and experience, refreshes
 * those labels each frame once Init has run, and routes button and dropdown events to the panel,
 * canvas and Photon scripts. The experience cap for a level is 500 times that level; do_add_exp
 * turns experience that reaches the cap into a level-up through FirebaseManager.Update_DB_User.
 * Init sends the scene back to login when nobody is signed in, and afterwards a warning text
 * reports if the account is lost or replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Main_Scripts : MonoBehaviour
{
    [SerializeField]  private Text WranText, WranIcon,  User_Name, UserLevel,  UserExp,  UserID;
    [SerializeField]  private Slider ExpSlider;
    [SerializeField]  private PanelManager_MainScn panelManager_MainScn;
    [SerializeField]  private CanvasManager canvasManager;

    [SerializeField]  private PhotonSystem photonSystem;
    [SerializeField] private Dropdown MaxPlayer;
    private FirebaseManager firebaseManager;
    private Firebase.Auth.FirebaseUser user;
    private PlayerManager player;

    /// <summary>
    /// Static; true from Awake until Init finishes, which keeps Update from reading labels or
    /// player before they are filled.
    /// </summary>
    static public bool isInit;

    #region Unity method

    private void Awake()
    {
        isInit = true;
    }
    void Start()
    {
        WranIcon.text = "<color=red>⚠</color>";
        StartCoroutine(Init());

    }

    // Update is called once per frame
    void Update()
    {
        if (!isInit)
        {
            // Comparing with the label text means a label is written only when its value differs.
            if (!player.Name.Equals(User_Name.text))
            {
                User_Name.text = player.Name;
            }
            // The labels hold numbers written by Update_User_IU, which Init runs before clearing
            // isInit, so int.Parse has a number to read.
            if (player.Level != int.Parse(UserLevel.text))
            {
                UserLevel.text = player.Level.ToString();
            }
            // The label has the form "exp/cap" and only the part before the slash is compared, so
            // "120/500" gives 120.
            if (player.Exp != int.Parse(UserExp.text.Split('/')[0]))
            {
                // Level 3 gives a cap of 1500, so 200 exp displays as "200/1500".
                UserExp.text = player.Exp.ToString() + "/" + (500 * player.Level).ToString();
                ExpSlider.maxValue = 500 * player.Level;

                ExpSlider.value = player.Exp;
            }
        }

    }

    private void OnDestroy()
    {
        // FirebaseManager or its auth may already be gone when this scene closes.
        if (firebaseManager != null && firebaseManager.auth != null)
        {
            firebaseManager.auth.StateChanged -= AuthStasteChanged;
        }
    }
    #endregion
    #region OnClick Function
    /// <summary>
    /// 登出
    /// </summary>
    public void OnClick_Logout()
    {
        firebaseManager.auth.SignOut();

        panelManager_MainScn.Return_Login();
    }
    public void OnClick_Friend()
    {
        panelManager_MainScn.Load_Friend_Screen();
    }
    /// <summary>
    /// 對戰模式
    /// </summary>
    public void OnClick_CustomBattle()
    {
        canvasManager.Switch_to_JoinRoom_Canvas();
        
    }
    public void OnClick_NormalBattle()
    {

    }
    /// <summary>
    /// JoinOrCreateRoom Canvas
    /// </summary>
    public void OnClick_FlushRoomList()
    {

        photonSystem.Update_CurrentRoom();
    }

    public void OnClick_JoinOrCreateRoom()
    {
        photonSystem.JoinOrCreateRoom();

    }
    public void OnDrop_UpdateMaxPlayer()
    {

        // value is the selected index, and the option labels must be integer text.
        int maxPlayer = int.Parse(MaxPlayer.options[MaxPlayer.value].text);
        photonSystem.Update_MaxPlayer_InRoom(maxPlayer);
    }
    #endregion
    #region Add_Update Function
    public void update_user_Info()
    {
        Debug.Log("enter upload");
        // Called with no item, Update_DB_User takes its else branch and only logs.
        StartCoroutine(firebaseManager.Update_DB_User());
        
    }

    public void add_exp(int value)
    {
        Debug.Log("add exp");
        StartCoroutine(do_add_exp(value));
    }
    
    public void Update_User_IU()
    {
        User_Name.text = player.Name;

        UserLevel.text = player.Level.ToString();
        UserID.text = player.Uid;
        UserExp.text = player.Exp.ToString()  + "/" + (500 * player.Level).ToString();
        ExpSlider.maxValue =500*player.Level;

        ExpSlider.value = player.Exp;

    }
    #endregion
    #region Do Function
    /// <summary>
    /// At level 2 with 900 exp, adding 300 gives 1200, which reaches the cap of 1000, so level 3 is
    /// posted and 200 exp remains; at most one level is added per call.
    /// </summary>
    IEnumerator do_add_exp(int value)
    {
        int exp = player.Exp + value;

        Debug.LogFormat("player.Exp:{0}\n value:{1}",player.Exp,exp);
            

        if (exp >= 500 * player.Level)
        {

            exp -= 500 * player.Level;
            // Each Update_DB_User call posts and then reloads the record before the next step
            // runs.
            yield return firebaseManager.Update_DB_User("level", (player.Level + 1).ToString());
            UserLevel.text = player.Level.ToString();

        }
        yield return firebaseManager.Update_DB_User("exp", (exp).ToString());

        Debug.LogFormat("Level:{0}\tExp:{1}",player.Level,player.Exp);
        UserExp.text = player.Exp.ToString() + "/" + (500 * player.Level).ToString();
        ExpSlider.maxValue = 500 * player.Level;
        ExpSlider.value = player.Exp;


    }
    #endregion
    /// <summary>
    /// A null manager user means nobody is signed in; a different user means the account seen at
    /// Init was replaced.
    /// </summary>
    private void AuthStasteChanged(object sender, System.EventArgs eventArgs)
    {
        if (firebaseManager.user == null)
        {
            WranText.text = "帳號異常！(無帳號登入)";
        }
        else if (firebaseManager.user != user)
        {
            
            Debug.LogFormat("firebaseManager.user = {0}\nuser = {1}",firebaseManager.user, user);
            WranText.text = "帳號異常！(先前帳號已登出)";
        }

}
    private IEnumerator Init()
    {
        firebaseManager = FirebaseManager.Instance;
        // Without a signed-in user there is nothing to show, so the login scene is loaded and
        // isInit stays true.
        if (firebaseManager.user == null)
        {
            panelManager_MainScn.Return_Login();
            yield break;
        }
        else
        {
            player = PlayerManager.Instance;
        }
        // Waits one frame before filling the labels from player.
        yield return null;
        print($"{firebaseManager.user}\t{firebaseManager.user.Email}");
        user = firebaseManager.user;
        Update_User_IU();
        OnDrop_UpdateMaxPlayer();

        // Subscribed only after user is cached, so the handler compares against the account seen
        // here; removed in OnDestroy.
        firebaseManager.auth.StateChanged += AuthStasteChanged;
        isInit = false;
        print($"Main_Scripts Init OK\t{isInit}");

    }

}
