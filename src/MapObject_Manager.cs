/*
 * Builds the board and player panels at scene start. Start collects every descendant of the floor
 * models as a tile, adds a Floor component where missing, and sorts the tiles to find bounds and
 * grid size. It then places them in a grid with a one-cell border, wires each tile to its grid
 * neighbours and links the path from the start tile. These steps must run in that order, since
 * each reads what the previous one set. A coroutine waits for the networked Dice and Player
 * objects, then fills the panels, and a player leaving resets them.
 */
using System.Collections.Generic;
using System.Text;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

public class MapObject_Manager : MonoBehaviourPunCallbacks
{
    [SerializeField] GameObject[] Model_Floor;   // 地形
    [SerializeField] GameObject Start_Floor;    // 動態創建不同結構的地版時需要手動換為起始位置 不然會 # NextFloor 設置失敗
    [SerializeField] GameObject Player_Panel;
    [SerializeField] PanelManager_Battle PanelManager;
    [SerializeField] Canvas Player_Canvas;
    /// <summary>
    /// Replaced with a new list in Start, so inspector entries are discarded.
    /// </summary>
    [SerializeField] List<Transform> All_Floor;
    [SerializeField] private Direction Predict_First_Direction;
    [SerializeField ] private Material Material_Normal;
    [SerializeField] private Material Material_Stand;
    /// <summary>
    /// Rows run along z and columns along x.
    /// </summary>
    private int row_len, column_len;


    private PhotonView _pv;
    
    private PhotonSystem_Battle _ps;

    private GameObject Dice_Obj;

    private Player_System player_System;

    public enum Direction
    {
        front=0,
        back,
        right,
        left
    }

    public float DicePower;

    public Transform[,] Map;

    void Start()
    {
        this._ps = PhotonSystem_Battle.Instance;
        print("pos:" + this.Player_Panel.GetComponent<Transform>().position.ToString());
        this.gen_PlayerInfo_Panel();

        this.All_Floor = new List<Transform>();
        this._pv = gameObject.GetComponent<PhotonView>();
        StartCoroutine(WaitPhotonGen_and_genDice());

        this.init_Floor();
        this.SortedFloor();
        // The +2 adds a null border; tiles occupy indices 1..row_len and 1..column_len. Tiles from
        // x 0 to 40 give column_len 5 and a Map width of 7.
        this.Map = new Transform[row_len + 2, column_len + 2];
        this.SetMap();
        this.SetFloor();
    }

    void Update()
    {
    }

    public void ThrowDice()
    {
        print("丟骰子");
        if (this.Dice_Obj == null || this.player_System == null)
        {
            return;
        }
        print("丟骰子1");
        // Refused while the die flag is set, that is between a throw and the die's first
        // collision.
        if (!Game_Player.dice.trigger_throw)
        {
            this.player_System.ThrowDice_and_Move();
        }
    }

    public void OnClick_EndGame()
    {
        this._ps.ExitRoom();
        PhotonNetwork.LeaveRoom();
    }

    void CheckButtonEnable(Button button)
    {
        // Enabled only on the client that owns this object's PhotonView.
        if (this._pv.IsMine)
        {
            button.enabled = true;
        }
        else
        {
            button.enabled = false;
        }
    }

    private void init_Floor()
    {
        if (Model_Floor == null)
        {
            return;
        }
        Floor.Material_Normal = Material_Normal;
        Floor.Material_Stand = Material_Stand;
        foreach (GameObject model in Model_Floor)
        {
            // GetComponentsInChildren includes the model itself and nested descendants; the name
            // check drops the model and any child sharing its name.
            foreach (Transform fl in model.GetComponentsInChildren<Transform>())
            {
                if (fl.name != model.name)
                {
                    if (fl.gameObject.GetComponent<Floor>() == null)
                    {
                        fl.gameObject.AddComponent<Floor>();
                    }
                    All_Floor.Add(fl);
                }
            }
        }
        if (Start_Floor != null)
        {
            Floor.Start_Floor = Start_Floor.GetComponent<Floor>();
        }
        else
        {
            // Falls back to the first collected tile, so at least one tile must exist.
            Floor.Start_Floor = All_Floor[0].GetComponent<Floor>();
        }
    }

    private void SortedFloor()
    {
        // Sorted twice only to read the extremes; All_Floor ends up ordered by z.
        All_Floor.Sort((x1, x2) => x1.position.x.CompareTo(x2.position.x));
        float Min_x = All_Floor[0].position.x;
        float Max_x = All_Floor[All_Floor.Count - 1].position.x;
        All_Floor.Sort((z1, z2) => z1.position.z.CompareTo(z2.position.z));
        float Min_z = All_Floor[0].position.z;
        float Max_z = All_Floor[All_Floor.Count - 1].position.z;

        Floor.Min_x = Min_x;
        Floor.Min_z = Min_z;
        Floor.Max_x = Max_x;
        Floor.Max_z = Max_z;

        // z from 0 to 30 with step 10 gives 4 rows.
        this.row_len = (int)((Max_z - Min_z) / Floor.step) + 1;
        this.column_len = (int)((Max_x - Min_x) / Floor.step) + 1;

    }

    private void SetMap()
    {
        foreach (Transform sp in All_Floor)
        {
            // Rounding absorbs small float drift; two tiles rounding to the same cell leave only
            // the later one.
            int row = (int)Mathf.Round((sp.position.z - Floor.Min_z) / Floor.step);
            int column = (int)Mathf.Round((sp.position.x - Floor.Min_x) / Floor.step);
            Map[row+1, column+1] = sp;
        }
        DrawMap();
    }

    private void SetFloor()
    {
        // Starting at 1 skips the padding row and column 0; the last padding index is reached but
        // its cells are null and skipped.
        for (int row = 1; row < this.Map.GetLength(0); row++)
        {
            for (int column = 1; column < this.Map.GetLength(1); column++)
            {
                if (Map[row, column] == null)
                {
                    continue;
                }
                var Floor = Map[row, column].GetComponent<Floor>();

                // Right is larger x, forward is larger z.
                var right   = this.Floor_OR_Null(Map, row   , column+1);
                var left    = this.Floor_OR_Null(Map, row   , column-1);
                var forward = this.Floor_OR_Null(Map, row+1 , column);
                var back    = this.Floor_OR_Null(Map, row-1 , column);
                Floor.setFloor(right, left, forward, back);
            }
        }
        this.ConnectFloor();
    }
    
    private void ConnectFloor()
    {
        // Must run after every tile has its neighbours, because the walk reads them.
        Floor.Start_Floor.StartConnectFloor(null,Predict_First_Direction);

    }

    private Floor Floor_OR_Null(Transform[,] ff,int row, int column)
    {
        // Border indices count as no neighbour.
        if (row <= 0 || row > this.row_len || column <= 0 || column > this.column_len)
        {
            return null;
        }

        if (ff[row, column] == null)
        {
            return null;
        }

        return ff[row, column].GetComponent<Floor>();
    }


    private void DrawMap()
    {
        StringBuilder str = new StringBuilder();
        str.AppendLine($"=============={"Map"}:{Map.GetLength(0)}x{Map.GetLength(1)}=================");
        // Rows are printed from highest z down, so the log reads as a top view with forward at the
        // top.
        for (int row = this.Map.GetLength(0) - 1; row >= 0; row--)
        {
            StringBuilder inStr = new StringBuilder();
            for (int column = 0; column < this.Map.GetLength(1); column++)
            {
                if (Map[row, column] != null)
                {
                    inStr.Append($"{Map[row, column].name}\t");
                }
                else
                {
                    inStr.Append("null\t");
                }
            }
            str.AppendLine(inStr.ToString());
        }
        print(str.ToString());
    }


    void gen_PlayerInfo_Panel(bool reset = false)
    {
        int index = 0;
        foreach (var player in GameObject.FindGameObjectsWithTag("Player"))
        {
            this.PanelManager.Set_PlayerPanel(index, PhotonSystem_Battle.SelfPlayerIndex, player.GetComponent<PhotonView>().Owner.NickName, reset);
            if (reset)
            {
                // Only the first panel call gets reset = true.
                reset = !reset;
            }
            index++;
        }
    }

    private System.Collections.IEnumerator WaitPhotonGen_and_genDice()
    {
        // Waits on tags because both objects are spawned over the network; player_System comes
        // from the first Player-tagged object found.
        yield return new WaitUntil(()=> GameObject.FindGameObjectWithTag("Dice") != null && GameObject.FindGameObjectWithTag("Player") != null);
        this.Dice_Obj = GameObject.FindGameObjectWithTag("Dice");
        this.player_System = GameObject.FindGameObjectWithTag("Player").GetComponent<Player_System>();
        
        // Also waits for an own player index, where -1 means not assigned yet.
        yield return new WaitUntil(()=> !this.PanelManager.isInit && (PhotonSystem_Battle.SelfPlayerIndex != -1));
        gen_PlayerInfo_Panel();
    }

    public override void OnPlayerLeftRoom(Photon.Realtime.Player otherPlayer)
    {
        gen_PlayerInfo_Panel(reset:true);
    }
}
