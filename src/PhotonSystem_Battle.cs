using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using ExitGames.Client.Photon;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Battle scene network controller: spawns the local piece and the shared die, tracks whose turn it
/// is and closes the room for everyone.
/// </summary>
public class PhotonSystem_Battle : MonoBehaviourPunCallbacks
{
    string Character_Name = "Photon_Qin";
    string Dice_Name = "PhotonDice";
    /// <summary>
    /// Static so the SyncTurn RPC on a player object can write the turn without a reference to this
    /// instance.
    /// </summary>
    static public int currentPlayerIndex = 0;
    static  public int SelfPlayerIndex = -1;
    List<string> players = new List<string>();
    Button ThrowDice_Btn;
    PanelManager_Battle panelManager;
    Color Button_Enable;
    Color Button_Available;
    public GameObject Player_Obj;
    GameObject MapObj_Cube;
    GameObject Dice_Obj;
    public ExitGames.Client.Photon.Hashtable roomProps;

    public static PhotonSystem_Battle Instance { get; private set; }

    private void Awake()
    {
        // One instance survives scene loads until the room is left; a second copy is destroyed.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        // A new game starts at the first player's turn, with the local index not yet known.
        currentPlayerIndex = 0;
        SelfPlayerIndex = -1;

        Button_Enable = new Color32(255, 255, 255, 50);
        Button_Available =  new Color32(255, 255, 255, 255);

        roomProps = new ExitGames.Client.Photon.Hashtable();
        // Each client writes false on entry, which also clears a true left over in the room
        // properties.
        roomProps["ForceClose"] = false;
        // Reaching this scene outside a room sends the player back to the main screen before
        // anything is spawned.
        if (PhotonNetwork.CurrentRoom == null)
        {
            SceneManager.LoadScene("Main_Screen");
            return;
        }
        PhotonNetwork.CurrentRoom.SetCustomProperties(roomProps);
        StartCoroutine(WaitFloor_and_Init());
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void NextTurn()
    {
        // Wraps to 0 after the last player: with 3 players the order is 0, 1, 2, 0.
        currentPlayerIndex++;
        if (currentPlayerIndex >= players.Count)
        {
            print("reset currentPlayerIndex");
            currentPlayerIndex = 0;
        }
        // Sent to all, including the sender, so every client applies the same index.
        Player_Obj.GetComponent<PhotonView>().RPC("SyncTurn", RpcTarget.All, currentPlayerIndex);
    }

    public void CheckEnable()
    {
        print($"目前:{currentPlayerIndex}\t我的:{SelfPlayerIndex}");
        // Only the player whose index matches the current turn gets an active dice button; the
        // rest get a faded one.
        if (SelfPlayerIndex != currentPlayerIndex)
        {
            print(Player_Obj.name + " Button_Enable");
            ThrowDice_Btn.enabled = false;
            ThrowDice_Btn.gameObject.GetComponent<Image>().color = Button_Enable;
            return;
        }
        print(Player_Obj.name + " Button_Available");
        ThrowDice_Btn.enabled = true;
        ThrowDice_Btn.gameObject.GetComponent<Image>().color = Button_Available;
    }

    public void ExitRoom()
    {
        // Setting ForceClose to true makes OnRoomPropertiesUpdate on every client leave the room.
        if (PhotonNetwork.IsMasterClient)
        { 
            roomProps["ForceClose"] = true;
            PhotonNetwork.CurrentRoom.SetCustomProperties(roomProps);
        }
        PhotonNetwork.Destroy(Player_Obj);

        // The last player out also removes the shared die.
        if (PhotonNetwork.CurrentRoom.PlayerCount<=1)
        {
            PhotonNetwork.Destroy(Dice_Obj);
        }
    }
    void initGame()
    {
        GameObject[] EnemyRecords = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject Enemy in EnemyRecords)
        {
            BoxCollider Enemy_BoxCollider = Enemy.GetComponent<BoxCollider>();
            // Pieces pass through each other so sharing a tile does not push them apart.
            Physics.IgnoreCollision(Player_Obj.GetComponent<BoxCollider>(), Enemy_BoxCollider, true);
        }
        // Turn order is the order of PhotonNetwork.PlayerList; the local index is the position
        // of the local player's actor number, so players with the same nickname still differ.
        foreach (Photon.Realtime.Player player in PhotonNetwork.PlayerList)
        {
            if(player.ActorNumber == PhotonNetwork.LocalPlayer.ActorNumber)
            {
                print($"player:{player.NickName}\tindex:{players.Count}");
                SelfPlayerIndex = players.Count;
            }
            players.Add(player.NickName);
        }

        GameObject[] Dices = GameObject.FindGameObjectsWithTag("Dice");
        foreach (GameObject item in Dices)
        {
            PhotonView pv = item.GetComponent<PhotonView>();
        }
        Camera_Manager.target = Player_Obj.GetComponent<Transform>();
    }

    IEnumerator WaitFloor_and_Init()
    {
        yield return new WaitUntil(() => Floor.Start_Floor != null);
        Player_Obj = PhotonNetwork.Instantiate(Character_Name, Floor.Start_Floor.position, Quaternion.identity);
        // Created as a room object, so it outlives the client that made it; each client calls
        // this.
        Dice_Obj = PhotonNetwork.InstantiateRoomObject(Dice_Name, new Vector3(31,0,40), Quaternion.identity);
        ThrowDice_Btn = GameObject.FindGameObjectWithTag("Dice_Btn").GetComponent<Button>();

        // Waits until every player in the room has a spawned piece before building the turn list.
        yield return new WaitUntil(() => GameObject.FindGameObjectsWithTag("Player").Length == PhotonNetwork.CurrentRoom.PlayerCount);
        print($"lenght:{GameObject.FindGameObjectsWithTag("Dice").Length}");
        // Falls back to the die already in the scene when this client's spawn returned nothing.
        if (Dice_Obj == null)
        {
            Dice_Obj = GameObject.FindGameObjectWithTag("Dice");
        }
        
        print(Dice_Obj.name);
        initGame();
        // One frame passes before the button check so the scene has settled.
        yield return null;
        CheckEnable();
    }

    public override void OnLeftRoom()
    {
        // The game is over for this client, so a later battle gets a new instance that runs Start again.
        Destroy(gameObject);
        SceneManager.LoadScene("Main_Screen");
    }

    public override void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
       
        // Only a change to true triggers leaving; the false written on entry is ignored, and so is the
        // close of a client whose piece is already gone, as it has exited already.
        if (propertiesThatChanged.ContainsKey("ForceClose") && (bool)propertiesThatChanged["ForceClose"] && Player_Obj != null)
        {
            print("exit");
            ExitRoom();
            PhotonNetwork.LeaveRoom();
            
        }
    }
}
