/*
 * Keeps a scene-surviving copy of the signed-in player's name, level, experience and id for the UI
 * scripts. Each frame it copies them from FirebaseManager, but only while get_PlayerState reports
 * a loaded player, so the last values remain after sign-out. The money, personal sign, friends and
 * State fields are not filled here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerManager : MonoBehaviour
{
    [SerializeField] private FirebaseManager firebaseManager;
    public int Level, Exp, Money_Normal, Money_Rare;
    public string Name, Uid, Personal_Sign;
    public string[] Friends_Uid;
    public bool State;
    public static PlayerManager Instance { get; private set; }
    // Start is called before the first frame update
    void Start()
    {
        
        // Replaces any inspector reference with the surviving FirebaseManager instance.
        firebaseManager = FirebaseManager.Instance;
        get_Player_Info();
        

    }

    // Update is called once per frame
    void Update()
    {
        get_Player_Info();


    }
    /// <summary>
    /// 獲取玩家資訊
    /// </summary>
    private void get_Player_Info()
    {
        
        // Skipping the copy while no named player exists avoids reading a null Player through the
        // getters.
        if (firebaseManager.get_PlayerState())
        {
            Name = firebaseManager.get_PlayerName();
            Level = firebaseManager.get_PlayerLevel();
            Exp = firebaseManager.get_PlayerExp();
            Uid = firebaseManager.get_PlayerUid();
        }
        
    }

    #region  Awake
    void Awake()
    {
        StartCoroutine(do_Awake());
    }
    /// <summary>
    /// 確保玩家資訊的單一性
    /// </summary>
    /// <returns></returns>
    IEnumerator do_Awake()
    {
        // The first instance claims Instance and survives scene loads; a later copy destroys its
        // own object.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
            Debug.LogFormat("Destroy 畫面{0} 的PlayerManager", SceneManager.GetActiveScene().name);
        }
        yield return null;
    }
    #endregion


}
