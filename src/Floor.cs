/*
 * Represents one board tile. Static fields hold settings shared by all tiles: materials, grid
 * step, board bounds and the start tile. Each tile starts with all four neighbours set to itself,
 * meaning none, until setFloor stores real grid neighbours. StartConnectFloor on the start tile
 * then walks tile to tile, picking at each the first neighbour that isn't itself among the allowed
 * headings, and builds a NextFloor/PreviousFloor path. Collisions swap the material to mark a tile
 * being stood on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Floor : MonoBehaviour
{
    public static Floor Start_Floor;
    public enum MapType
    {
        Normal = 0,
        Special = 1
    }
    public static Material Material_Normal, Material_Stand;
    public MapType mapType;
    /// <summary>
    /// Grid spacing in world units, used for neighbour checks and grid indices.
    /// </summary>
    public static float step = 10;      // 步距

    /// <summary>
    /// Board bounds written by the map manager; the camera waits for Max_x and Max_z to become
    /// nonzero.
    /// </summary>
    public static float
    Min_x,
    Min_z,
    Max_x,
    Max_z;

    public Floor Right_Floor, Left_Floor, Forward_Floor, Back_Floor;
    public Vector3 position;
    public Floor 
    NextFloor,      // 預設無
    PreviousFloor;  // 預設無

    void Awake()
    {
        this.position = GetComponent<Transform>().position;
        this.mapType = MapType.Normal;
        this.init_Floor();
    }

    void Start()
    {
        if (this == Start_Floor)
        {
            StartFloor_Text();
        }
    }

    void init_Floor()
    {
        // A self-reference means no neighbour; Get_NextFloor skips any direction that points back
        // here.
        this.Right_Floor = this;
        this.Left_Floor = this;
        this.Forward_Floor = this;
        this.Back_Floor = this;
        this.GetComponent<MeshRenderer>().material = Material_Normal;
    }

    public void StartConnectFloor(Floor callFloor, MapObject_Manager.Direction pre_dir)
    {
        if (this == Start_Floor)
        {
            this.Set_NextFloor(callFloor, pre_dir);
        }
        else
        {
            Debug.LogError("Error! 必須從開始階梯開始設定");
        }
    }      

    

    public void setFloor ( 
        Floor r, Floor l,
        Floor f, Floor b)
    {
        System.Text.StringBuilder str = new System.Text.StringBuilder();
        // The test is one-sided: it passes when r.x - this.x - step <= 0.1, so this.x = 20 and r.x
        // = 30 gives 0 and the tile is accepted.
        if ( r != null && this.Float_Equals (r.position.x, this.position.x, step, 0.1f))
        {
            this.Right_Floor = r;
            str.AppendLine($"right = {r}");
        }
        if (l != null && this.Float_Equals (this.position.x, l.position.x, step, 0.1f))
        {
            this.Left_Floor = l;
            str.AppendLine($"left = {l}");
        }
        if (f != null && this.Float_Equals (f.position.z, this.position.z, step, 0.1f))
        {
            this.Forward_Floor = f;
            str.AppendLine($"forward = {f}");
        }
        if (b != null && this.Float_Equals (this.position.z, b.position.z, step, 0.1f))
        {
            this.Back_Floor = b;
            str.AppendLine($"back = {b}");
        }
    }
    private bool Float_Equals(float big, float small ,float pre_ans=0, float error_value=0.1f)
    {
        if (big - small - pre_ans <= error_value)
        {
            return true;
        }
        return false;
    }

    private void Set_NextFloor(Floor callFloor,MapObject_Manager.Direction pre_dir)
    {
        // PreviousFloor is set only the first time a tile is reached.
        if (callFloor != null && this.PreviousFloor == null)
        {
            this.PreviousFloor = callFloor;
        }

        // Recurses into the chosen tile, so the call depth equals the path length. When no
        // candidate exists, Get_NextFloor returns this tile, NextFloor becomes itself, and the
        // nested call stops because NextFloor is set.
        if (NextFloor == null)
        {
            var res = Get_NextFloor(pre_dir);

            this.NextFloor = res.Item2;
            res.Item2.Set_NextFloor(this, res.Item1);
        }
        if (NextFloor != null)
        {
            return;
        }
    }

    private (MapObject_Manager.Direction, Floor) Get_NextFloor(MapObject_Manager.Direction pre_dir)
    {
        // Candidates are the current heading and two sides, never the reverse. Preference follows
        // the order the entries are added, which is the order a Dictionary with only additions
        // enumerates them.
        Dictionary<MapObject_Manager.Direction, Floor> ff = new Dictionary<MapObject_Manager.Direction, Floor>();
        switch (pre_dir)
        {
            case MapObject_Manager.Direction.front:
                ff.Add(MapObject_Manager.Direction.front,   this.Forward_Floor);
                ff.Add(MapObject_Manager.Direction.right,   this.Right_Floor);
                ff.Add(MapObject_Manager.Direction.left,    this.Left_Floor);
                break;
            case MapObject_Manager.Direction.back:
                ff.Add(MapObject_Manager.Direction.back,    this.Back_Floor);
                ff.Add(MapObject_Manager.Direction.right,   this.Right_Floor);
                ff.Add(MapObject_Manager.Direction.left,    this.Left_Floor);
                break;
            case MapObject_Manager.Direction.right:
                ff.Add(MapObject_Manager.Direction.back,   this.Back_Floor);
                ff.Add(MapObject_Manager.Direction.front,  this.Forward_Floor);
                ff.Add(MapObject_Manager.Direction.right,   this.Right_Floor);
                break;
            case MapObject_Manager.Direction.left:
                ff.Add(MapObject_Manager.Direction.back,  this.Back_Floor);
                ff.Add(MapObject_Manager.Direction.left,     this.Left_Floor);
                ff.Add(MapObject_Manager.Direction.front, this.Forward_Floor);
                break;
        }

        foreach (var pp in ff)
        {
            if (pp.Value != this)
            {   
                return (pp.Key, pp.Value);
            }
        }
        Debug.LogError("無下一格 請重新調整");
        // Returning this tile makes it its own NextFloor, ending the walk.
        return (pre_dir, this);
    }

    void StartFloor_Text()
    {
        GameObject TextObj= new GameObject("Start_Floor_Text");
        // The label is placed at the start tile's world position.
        TextObj.transform.position = Start_Floor.position;
        var create_object = TextObj.AddComponent<Text>();
        create_object.text = "Start";
        create_object.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        create_object.fontSize = 30;
    }

    void OnCollisionEnter(Collision collision)
    {
        this.GetComponent<MeshRenderer>().material = Material_Stand;
    }

    void OnCollisionExit(Collision collision)
    {
        this.GetComponent<MeshRenderer>().material = Material_Normal;
    }
}
