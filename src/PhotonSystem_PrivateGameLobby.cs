/*
 * Drives the private room screen: it shows the room name, a numbered player list and a chat log of
 * joins and leaves, and lets only the master client press the start button. Join and leave
 * callbacks append a chat line and rebuild the player list, and a change of master client
 * recomputes the button.
 */
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Text = UnityEngine.UI.Text;
using System.Text;
using UnityEngine.UI;

public class PhotonSystem_PrivateGameLobby : MonoBehaviourPunCallbacks
{
    [SerializeField] private Text RoomTitle;
    [SerializeField] private Text RoomInfo;
    [SerializeField] private Text RoomChat;
    [SerializeField] private Button Button_StartGame;
    private PlayerManager player;

    // Start is called before the first frame update
    void Start()
    {
        player = PlayerManager.Instance;
        if(PhotonNetwork.CurrentRoom==null)
        {
            SceneManager.LoadScene("Main_Screen");
        }
        else
        {
            // Appends to the title text set in the scene, so the room number shows on a new line
            // under it.
            RoomTitle.text += $"\n房間編號:{PhotonNetwork.CurrentRoom.Name}";
        }
        // The log starts with a header and the local player's own join line; later join and leave
        // lines are appended to it.
        StringBuilder Chat_DATA = new StringBuilder("Room Chat：");
        Chat_DATA.AppendLine("\n\n" + PhotonNetwork.LocalPlayer.NickName + " 已加入房間");
        RoomChat.text = Chat_DATA.ToString();
        Button_StartGame.interactable = PhotonNetwork.IsMasterClient;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateRoom()
    {
        StringBuilder Player_DATA = new StringBuilder();
        int Player_Order = 1;
        // Example: with two players, the text is the count line, a blank line, then "1. " and "2.
        // " entries followed by each nickname.
        Player_DATA.AppendLine("玩家人數:" + PhotonNetwork.CurrentRoom.PlayerCount.ToString() + "\n");

        foreach (var c in PhotonNetwork.CurrentRoom.Players)
        {
            Player_DATA.AppendLine($"{(Player_Order.ToString() + ". " + c.Value.NickName)}");
            Player_Order++;
        }
        RoomInfo.text = Player_DATA.ToString();
    }

    public void CheckRoomMaster()
    {

    }

    public void LeaveRoom()
    {
        PhotonNetwork.LeaveRoom();
    }

    public override void OnPlayerEnteredRoom(Photon.Realtime.Player newPlayer)
    {
        print("OnPlayerEnteredRoom");
        StringBuilder Chat_DATA = new StringBuilder();
        Chat_DATA.AppendLine(newPlayer.NickName + " 已加入房間");
        RoomChat.text += Chat_DATA.ToString();
        UpdateRoom();
    }

    public override void OnPlayerLeftRoom(Photon.Realtime.Player otherPlayer)
    {
        print("OnPlayerLeftRoom");
        StringBuilder Chat_DATA = new StringBuilder();
        Chat_DATA.AppendLine(otherPlayer.NickName + " 已離開房間");
        RoomChat.text += Chat_DATA.ToString();
        UpdateRoom();
    }

    public override void OnLeftRoom()
    {
        // Leaving returns to the main screen whether it started from LeaveRoom or from anywhere
        // else.
        SceneManager.LoadScene("Main_Screen");
    }

    public override void OnMasterClientSwitched(Player newMasterClient)
    {
        Button_StartGame.interactable = PhotonNetwork.IsMasterClient;
    }
}
