using UnityEngine;
using Photon.Pun;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Wires the waiting room buttons to the network controller.
/// </summary>
public class PrivateGame_Lobby_Manager : MonoBehaviour
{
    [SerializeField] private PhotonSystem_PrivateGameLobby photonSystem;
    // Start is called before the first frame update
    void Start()
    {
        photonSystem.UpdateRoom();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnClick_LeaveRoom()
    {
        photonSystem.LeaveRoom();
    }

    public void OnClick_StratGame()
    {
        print("OnClick_StratGame");
        // Loads the battle scene on this client, and through scene sync on the other clients in the room.
        PhotonNetwork.LoadLevel("Battle_Screen");
    }
}
