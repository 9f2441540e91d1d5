/*
 * Holds one player's board position and stats, and turns requests into events: Move and ThrowDice
 * only raise StatusChanging with a Player_Act, and the subscriber does the work, then calls
 * OnMapMove to place the piece. isMoving and dice are static, so every instance shares one
 * movement flag and one dice.
 */
using System;
using UnityEngine;
using Photon.Pun;
using UnityEngine.UI;


public class Game_Player
{

    public static Dice dice;
    /// <summary>
    /// Cleared by OnMapMove and by the constructor; a movement loop waits on it.
    /// </summary>
    public static bool isMoving = false;
    Transform _Obj_Player;
    Floor _standFloor;
    public string[] Skill_self;
    public string[] Skill_card;
    public int Hp { get; set; }
    public int Mp { get; set; }
    public int Attack { get; set; }
    public int Defense { get; set; }
    public int Money { get; set; }
    public int Level { get; set; }
    public event EventHandler<Player_Act> StatusChanging;
    public Player_Act Act;
    // 用於事件回報狀態的更新

    //==============建構子==============//
    public Game_Player(Transform _Obj_Player, Floor _standFloor)
    {
        this._Obj_Player = _Obj_Player;
        this._standFloor = _standFloor;
        isMoving = false;
        // The piece starts snapped onto its floor's position.
        _Obj_Player.position = _standFloor.position;
        // The first player created becomes the camera target; later ones leave the target as it
        // is.
        if (Camera_Manager.target == null)
        {
            Camera_Manager.target = this._Obj_Player;
        }
    }
    //==============方法==============//
    public void Move(string _target, int _value)
    {
        // With no subscriber, the request is dropped.
        if (StatusChanging != null)
        {
            StatusChanging(this, new Player_Act(Player_Act.ActType.Move, _target, _value));
        }
    }
    public void ThrowDice()
    {
        if (StatusChanging != null)
        {
            StatusChanging(this, new Player_Act(Player_Act.ActType.ThrowDice));
        }
    }
    public Floor Get_StandFloor()
    {
        return _standFloor;
    }

    public void OnMapMove(Floor _target)
    {
        _Obj_Player.position = _target.position;
        _standFloor = _target;
        isMoving = false;
    }

    public void OnCollisionEnter(Collision collision)
    {//物體碰撞偵測
        if (collision.gameObject.tag == "Player")
        {
            Debug.Log("Collision Player");
        }
    }
}



public class Player_Act : EventArgs
{
    public enum ActType
    {
        Move,
        Build,
        ThrowDice
    }
    public ActType actType;
    public string target;
    public int value;
   

    /// <summary>
    /// Each constructor fills the fields it is not given with null or 0.
    /// </summary>
    public Player_Act(ActType _actType, string _target)
    {
        actType = _actType;
        target = _target;
        value = 0;
    }
    public Player_Act(ActType _actType, string _target, int _value)
    {
        actType = _actType;
        target = _target;
        value = _value;
    }
    public Player_Act(ActType _actType, int _value)
    {
        actType = _actType;
        target = null;
        value = _value;
    }
    public Player_Act(ActType _actType)
    {
        actType = _actType;
        target = null;
        value = 0;
    }
}
