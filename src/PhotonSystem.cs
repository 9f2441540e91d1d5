/*
 * Runs the lobby scene's Photon connection and room list. A coroutine waits for
 * Main_Scripts.isInit to clear, creates the room collections and connects once a player name
 * exists; the connect callback joins the lobby and sets the nickname. Room buttons read an ID from
 * the input field to create or join a room, and joining loads the private lobby scene.
 * OnRoomListUpdate rebuilds AllRoomList and the two text columns, and Update_CurrentRoom pages
 * through that same dictionary, using ShowedRoomNameList to skip rooms already shown.
 */
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Collections;

public class PhotonSystem : MonoBehaviourPunCallbacks
{

    private PlayerManager player;
    private List<string> ShowedRoomNameList;
    private Dictionary<string, int> AllRoomList;
    /// <summary>
    /// Stays 0 until Update_MaxPlayer_InRoom is called; it sets the limit for new rooms and is the
    /// second number in Update_CurrentRoom's counts.
    /// </summary>
    private int MAX_PLAYER_IN_ROOM;
    [SerializeField] private InputField InputRoomID;
    [SerializeField] private Text RoomIDListText;
    [SerializeField] private Text RoomPlayerCountListText;
    [SerializeField] private Text Inline_CountPlayer;
    [SerializeField] private CanvasManager canvasManager;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(WaitMain_and_Init());
    }

    // Update is called once per frame
    void Update()
    {
        if(!Main_Scripts.isInit)
        {
            Update_Inline_CountPlayer();
        }
    }

    public void CreateRoom()
    {
        print("Create room");
        string RoomID = GetRoomID();
        // The trimmed ID must be 1 to 7 characters: "ABC" passes, while an empty field or
        // "ABCDEFGH" is refused. JoinOrCreateRoom checks only that the ID is not empty.
        if (RoomID.Length > 0 && RoomID.Length < 8)
        {
            // No room options are passed here; OnCreatedRoom applies the player limit afterwards.
            PhotonNetwork.CreateRoom(RoomID);
        }
        else
        {
            Debug.Log("Create Room Error！Room ID Format Error！");
        }
    }

    public void JoinRoom()
    {
        string RoomID = GetRoomID();

        if (RoomID.Length > 0 && RoomID.Length < 8)
        {
            PhotonNetwork.JoinRoom(RoomID);
        }
        else
        {
            print("Join Room Error！Invalid Room ID！");
        }
    }

    public void JoinOrCreateRoom()
    {
        string RoomID = GetRoomID();
        if (RoomID.Length > 0)
        {
            RoomOptions roomOptions = new RoomOptions();
            roomOptions.MaxPlayers = MAX_PLAYER_IN_ROOM;
            PhotonNetwork.JoinOrCreateRoom(RoomID, roomOptions, TypedLobby.Default);
        }

    }

    public void Update_CurrentRoom()
    {
        Debug.Log("Updating room list...");
        StringBuilder RoomIDList = new StringBuilder();
        StringBuilder RoomPlayerCountList = new StringBuilder();
        int RoomCount = 0;
        // Both collections are created in WaitMain_and_Init, so this needs that coroutine to have
        // finished.
        foreach (var c in AllRoomList)
        {
            // RoomCount starts at 0 and the check runs before each room is added, so up to 9 new
            // rooms are listed per call.
            if (RoomCount > 8){ break; }
            if (!ShowedRoomNameList.Contains(c.Key))
            {
                RoomIDList.AppendLine(c.Key);
                RoomPlayerCountList.AppendLine(string.Format("{0}/{1}", new object[] { c.Value.ToString(), MAX_PLAYER_IN_ROOM.ToString() }));
                ShowedRoomNameList.Add(c.Key);
                RoomCount++;
            }
        }
        // Once more than 100 names are remembered, the 10 oldest are dropped, so those rooms can
        // be listed again.
        if (ShowedRoomNameList.Count>100)
        {
            ShowedRoomNameList.RemoveRange(0, 10);
        }
        RoomIDListText.text = RoomIDList.ToString();
        RoomPlayerCountListText.text = RoomPlayerCountList.ToString();
    }

    //在線人數
    public void Update_Inline_CountPlayer()
    {
        Inline_CountPlayer.text = "在線人數：" + PhotonNetwork.CountOfPlayers.ToString();
    }

    public void Update_MaxPlayer_InRoom(int maxValue)
    {
        MAX_PLAYER_IN_ROOM = maxValue;
    }

    public override void OnConnectedToMaster()
    {
        Debug.Log("Photon Connected！");
        PhotonNetwork.JoinLobby();
        PhotonNetwork.LocalPlayer.NickName = player.Name;
    }

    public override void OnJoinedLobby()
    {
        print("Join Lobby");
        Update_Inline_CountPlayer();
    }

    public override void OnLobbyStatisticsUpdate(List<TypedLobbyInfo> lobbyStatistics)
    {
        base.OnLobbyStatisticsUpdate(lobbyStatistics);
    }

    public override void OnJoinedRoom()
    {
        print("Room Join！");
        SceneManager.LoadScene("Private_Game_Lobby");
    }
    public override void OnCreatedRoom()
    {
        PhotonNetwork.CurrentRoom.MaxPlayers = MAX_PLAYER_IN_ROOM;
        print("Room Created Success");
    }
    //房間列出事件
    public override void OnRoomListUpdate(List<RoomInfo> roomList)
    {
            print("Update Room");
        StringBuilder RoomIDList = new StringBuilder();
        StringBuilder RoomPlayerCountList = new StringBuilder();
        // Starting at 1 with the same check caps this list at 8 rooms, one fewer than
        // Update_CurrentRoom shows.
        int RoomCount = 1;
        AllRoomList = new Dictionary<string, int>();
        foreach (RoomInfo _room in roomList)
        {
            if (RoomCount > 8){ break; }
            // Rooms with no players are left out of both the text and AllRoomList.
            if (_room.PlayerCount > 0)
            {
                RoomIDList.AppendLine($"{_room.Name}");
                RoomPlayerCountList.AppendLine($"{_room.PlayerCount.ToString()}/{_room.MaxPlayers.ToString()}");
                RoomCount++;
                AllRoomList.Add(_room.Name,_room.PlayerCount);
            }
        }
        RoomIDListText.text = RoomIDList.ToString();
        RoomPlayerCountListText.text = RoomPlayerCountList.ToString();
    }

    private string GetRoomID()
    {
        return InputRoomID.text.Trim();
    }

    IEnumerator WaitMain_and_Init()
    {
        yield return new WaitUntil(() => !Main_Scripts.isInit);
        player = PlayerManager.Instance;
        ShowedRoomNameList = new List<string>();
        AllRoomList = new Dictionary<string, int>();
        if (player.Name != null)
        {
            // A client that is already connected, such as one returning to this scene, skips
            // reconnecting.
            if (!PhotonNetwork.IsConnected)
            {
                // Lets a later PhotonNetwork.LoadLevel by the master client move every client in
                // the room to the same scene.
                PhotonNetwork.AutomaticallySyncScene = true;
                PhotonNetwork.ConnectUsingSettings();
                print("Photon OK");
            }
        }
        else
        {
            SceneManager.LoadScene("Start_Menu");
            Debug.Log("Photon Start Error！ No Player Name");
        }
    }

}
