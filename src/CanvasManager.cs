using UnityEngine;

/// <summary>
/// Shows exactly one of the lobby and join room canvases at a time.
/// </summary>
public class CanvasManager : MonoBehaviour
{
    [SerializeField] Canvas Lobby;
    [SerializeField] Canvas JoinRoom;
    // Start is called before the first frame update
    void Start()
    {
        // The lobby is shown first when the scene opens.
        Lobby.enabled = true;
        JoinRoom.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Switch_to_JoinRoom_Canvas()
    {
        print("Switch join room");
        Lobby.enabled = false;
        JoinRoom.enabled = true;
    }

    public void Switch_to_Lobby_Canvas()
    {
        Lobby.enabled = true;
        JoinRoom.enabled = false;
    }
}
