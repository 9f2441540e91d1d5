/*
 * Controls a networked player piece. Once the start floor and a dice exist, it builds a
 * Game_Player and subscribes to its events. The dice button calls ThrowDice_and_Move, the event
 * throws the dice, a coroutine waits for a value and asks for a forward move, and Move steps one
 * floor at a time before NextTurn sends the SyncTurn RPC to all clients. Copies owned by other
 * clients lose their Rigidbody and ignore the events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using UnityEngine.UI;
public class Player_System : MonoBehaviour
{
    public int step = 1;
    PhotonSystem_Battle photonSystem;
    PanelManager_Battle panelManager;
    Button ThrowDice_Btn;
    Camera_Manager _camera;
    PhotonView _pv;
    Game_Player player;
    
    public float moveSpeed;
    // Start is called before the first frame update
    public float timer;
    void Start()
    {
        _camera = Camera.main.transform.GetComponent<Camera_Manager>();
        photonSystem = PhotonSystem_Battle.Instance;
        StartCoroutine(WaitScripsComplete_and_Init());
        _pv = gameObject.GetComponent<PhotonView>();
        if (!_pv.IsMine)
        {
            Destroy(gameObject.GetComponent<Rigidbody>());
        }
    }
    // Update is called once per frame
    void Update()
    {
        // A move flag still set 10 seconds after the last step began is cleared here.
        if (Game_Player.isMoving && Time.time - timer > 10)
        {
            Game_Player.isMoving = false;
            print("error");
        }
        
    }

    public void ThrowDice_and_Move()
    {
        player.ThrowDice();
    }

    public void ExitWhile()
    {
        Game_Player.isMoving = false;
    }

    public void OnStatusChanging(object sender, Player_Act e)
    {
       
        // Only the owning client moves its piece, though the events fire on every copy.
        if (!_pv.IsMine) { return; }
        if (e.actType == Player_Act.ActType.Move)
        {

            Game_Player.isMoving = true;
            // Only "W" and "S" start a move; any other target leaves isMoving set until Update's
            // time check clears it.
            if (e.target == "W" || e.target == "S")
            {
                StartCoroutine(Move(e.target, e.value));
            }
            _camera.Return_Player_View();
            return;
        }
        else if(e.actType == Player_Act.ActType.ThrowDice)
        {
           
            Game_Player.dice.ResetDice();
            Game_Player.dice.ThrowDice();
            StartCoroutine(WaitDice_and_Move());
        }
        
    }

    IEnumerator WaitScripsComplete_and_Init()
    {
        yield return new WaitUntil(() => Floor.Start_Floor != null&&GameObject.FindGameObjectWithTag("Dice")!=null);
        Game_Player.dice = GameObject.FindGameObjectWithTag("Dice").GetComponent<Dice>();
        player = new Game_Player(GetComponent<Transform>(), Floor.Start_Floor.gameObject.GetComponent<Floor>());
        player.StatusChanging += OnStatusChanging;
    }

    IEnumerator Move(string _scale, int _count, bool move = true)
    {
        
        for (int i = 0; i < _count; i++)
        {
            timer = Time.time;
            Game_Player.isMoving = true;
            
            Floor _standfloor = player.Get_StandFloor();
            // OnMapMove clears isMoving, so this loop runs once and each step moves exactly one
            // floor: "S" goes back, anything else goes forward. With a count of 3, the piece makes
            // three hops, each followed by a one-second wait.
            while (Game_Player.isMoving)
            {
                if (_scale == "S")
                {
                    player.OnMapMove(_standfloor.Back_Floor);
                }
                else
                {
                    player.OnMapMove(_standfloor.NextFloor);
                }

            }

            yield return new WaitUntil(() => Game_Player.isMoving==false);
            yield return new WaitForSeconds(1);
        }
        yield return null;
        // Called after the last step, on the client that moved.
        photonSystem.NextTurn();
    }
    IEnumerator WaitDice_and_Move()
    {
        // Waits for a nonzero dice value, then moves forward by that many floors.
        yield return new WaitUntil(() => Game_Player.dice.DiceValue != 0);
        step = Game_Player.dice.DiceValue;
        player.Move("W", step);
    }


    [PunRPC]
    void SyncTurn(int turnIndex)
    {
        PhotonSystem_Battle.currentPlayerIndex = turnIndex;
        // The client whose turn it is takes ownership of the dice's PhotonView before the button
        // is re-evaluated.
        if (PhotonSystem_Battle.SelfPlayerIndex == turnIndex)
        {
            Game_Player.dice.GetComponent<PhotonView>().TransferOwnership(PhotonNetwork.LocalPlayer);
            print(PhotonNetwork.LocalPlayer.NickName);
        }
        photonSystem.CheckEnable();
        print($"currentPlayerIndex:{PhotonSystem_Battle.currentPlayerIndex}");
    }

    [PunRPC]
    void ExitGame(int turnIndex)
    {
        if (PhotonNetwork.IsMasterClient)
        {
        }
    }
}
