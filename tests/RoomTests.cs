/*
 * Drives the waiting room through Play's helpers and checks its title, player list, chat, start
 * button and Photon state. Each test starts from a fresh game built by InRoom or OnMainScreen.
 * Other players are played by "remote" host commands.
 */
using Photon.Pun;
using UnityEngine.UI;
using Xunit;
using static Play;

public class RoomTests
{
    [Fact]
    public void Room_ShowsItsIdPlayersAndChatAsOthersComeAndGo()
    {
        // InRoom makes this player create the room, so 小明 is listed first and Bob joins after.
        InRoom("lobby1", "Bob");
        Assert.Equal("自訂房間\n房間編號:lobby1", Text("RoomTitle"));
        Assert.Equal("玩家人數:2\n\n1. 小明\n2. Bob\n", Text("RoomInfo"));
        Do("remote Bob leave");
        Assert.Equal("玩家人數:1\n\n1. 小明\n", Text("RoomInfo"));
        // The chat keeps every join and leave line in arrival order, including Bob's lines after
        // he has gone.
        Assert.Equal("Room Chat：\n\n小明 已加入房間\nBob 已加入房間\nBob 已離開房間\n", Text("RoomChat"));
        Assert.True(Find("Button_StartGame").GetComponent<Button>().interactable);
    }

    [Fact]
    public void StartButton_IsForTheMasterOnlyAndFollowsAMasterSwitch()
    {
        OnMainScreen();
        // Bob is in room "theirs" before this player joins it, so this player starts out not as
        // master.
        Do("remote Bob join theirs", "type InputRoomID theirs", "click PhotonSystem.JoinRoom");
        Until(() => Scene == "Private_Game_Lobby");
        var button = Find("Button_StartGame").GetComponent<Button>();
        Assert.False(button.interactable);
        // Once Bob leaves, the master role passes here and the button must turn on with no further
        // click.
        Do("remote Bob leave");
        Assert.True(PhotonNetwork.IsMasterClient);
        Assert.True(button.interactable);
    }

    [Fact]
    public void Leave_GoesBackToTheLobbyStillConnected()
    {
        InRoom("gone");
        Do("click PrivateGame_Lobby_Manager.OnClick_LeaveRoom");
        Until(() => Scene == "Main_Screen");
        Assert.True(PhotonNetwork.IsConnected);
        Assert.Null(PhotonNetwork.CurrentRoom);
        // A room opened after leaving shows in the list, so the client is back in the lobby.
        Do("remote Bob join later");
        Assert.Equal("later\n", Text("RoomIDListText"));
    }

    [Fact]
    public void StartGame_AsMaster_LoadsTheBattle()
    {
        InRoom("go", "Bob");
        // There is no Until here, so the scene check expects the load to finish within the click.
        Do("click PrivateGame_Lobby_Manager.OnClick_StratGame");
        Assert.Equal("Battle_Screen", Scene);
        Assert.Contains("Photon: Bob loads scene 'Battle_Screen'", Log);
    }
}
