/*
 * Drives the main screen through the Play helpers: tests sign in with OnMainScreen, or start
 * without a user through Begin, then script clicks, typing, dropdown picks and remote players with
 * Do and poll with Until. They check the profile text and exp slider, level-ups saved in the user
 * record, moving between screens and logging out, the lobby's counts and room lists, and creating
 * or joining Photon rooms.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class MainScreenTests
{
    [Fact]
    public void Profile_ShowsTheSignedInPlayer()
    {
        OnMainScreen("小美");
        // The profile fills in after sign-in, so the test waits for the name before reading the
        // other fields.
        Until(() => Text("User_Name") == "小美");
        Assert.Equal("1", Text("UserLevel"));
        Assert.Equal(User.UserId, Text("UserID"));
        // Shown as exp over the amount needed for the next level; at level 1 that is 500.
        Assert.Equal("0/500", Text("UserExp"));
        var slider = Find("ExpSlider").GetComponent<Slider>();
        Assert.Equal((0f, 500f), (slider.value, slider.maxValue));
    }

    [Fact]
    public void MainScreen_WithNobodySignedIn_GoesBackToTheStartMenu()
    {
        Begin();
        Do("click StartMenu.StartGame", "wait 1");
        Assert.Equal("Start_Menu", Scene);
        Assert.True(Shown("panelLogin"));
    }

    [Fact]
    public void AddExp_RaisesTheLevelAtFiveHundredTimesItAndCarriesTheRestOver()
    {
        OnMainScreen();
        Do("click Main_Scripts.add_exp 200");
        Until(() => Text("UserExp") == "200/500");
        Do("click Main_Scripts.add_exp 400");
        // 200 then 400 makes 600; passing 500 raises the level to 2 and carries 600 - 500 = 100
        // over, and level 2 needs 1000, that is 500 times the level.
        Until(() => Text("UserExp") == "100/1000" && Text("UserLevel") == "2");
        Assert.Equal(1000, Find("ExpSlider").GetComponent<Slider>().maxValue);
        // The saved record holds level and exp as strings and must match what the screen shows.
        var record = Record(User.UserId);
        Assert.Equal(("2", "100"), (record["level"], record["exp"]));
    }

    [Fact]
    public void Friend_AndBack_ThenLogout_SignsOutToTheStartMenu()
    {
        OnMainScreen();
        Do("click Main_Scripts.OnClick_Friend");
        Assert.Equal("Friend_Screen", Scene);
        // Waits a second so the friend screen's start-up runs before the log is searched for
        // exceptions.
        Do("wait 1");
        Assert.DoesNotContain("Exception", Log);
        Do("click PanelManager_MainScn.Load_Main_Screen");
        Assert.Equal("Main_Screen", Scene);
        Do("click Main_Scripts.OnClick_Logout");
        Assert.Null(User);
        Assert.Equal("Start_Menu", Scene);
        Do("click PanelManager.Login_to_Reg", "type Reg_inputEmail next@example.com", "type Reg_inputPassword secret1",
            "type Reg_inputName 小華", "click StartMenu.Register", "wait 1");
        // After logout, registering must not log a line beginning "user = " within the second
        // waited.
        Assert.DoesNotContain("\nuser = ", Log);
    }

    [Fact]
    public void CustomBattle_ShowsTheJoinRoomCanvasInsteadOfTheLobby()
    {
        OnMainScreen();
        bool on(string name) => Find(name).GetComponent<Canvas>().enabled;
        Do("click Main_Scripts.OnClick_CustomBattle");
        Assert.Equal((false, true), (on("Lobby"), on("JoinRoom")));
        Do("click CanvasManager.Switch_to_Lobby_Canvas");
        Assert.Equal((true, false), (on("Lobby"), on("JoinRoom")));
    }

    [Fact]
    public void Lobby_CountsPlayersAndListsTheRoomsOfOthers()
    {
        OnMainScreen("小明");
        Assert.True(PhotonNetwork.IsConnected);
        Assert.Equal("小明", PhotonNetwork.LocalPlayer.NickName);
        Do("remote Bob join r1", "remote Ann join r2");
        // The count includes this player as well as the two remote ones.
        Assert.Equal("在線人數：3", Text("Inline_CountPlayer"));
        Assert.Equal("r1\nr2\n", Text("RoomIDListText"));
        Assert.Equal("1/4\n1/4\n", Text("RoomPlayerCountListText"));
        Do("click Main_Scripts.OnClick_FlushRoomList");
        Assert.Equal("r1\nr2\n", Text("RoomIDListText"));
        Assert.Equal("1/2\n1/2\n", Text("RoomPlayerCountListText"));
        Do("click Main_Scripts.OnClick_FlushRoomList");
        Assert.Equal("", Text("RoomIDListText"));
    }

    [Fact]
    public void JoinOrCreateRoom_MakesARoomWithTheChosenMaxButNotWithoutAnId()
    {
        OnMainScreen();
        Do("pick MaxPlayer 2", "click Main_Scripts.OnClick_JoinOrCreateRoom");
        Assert.Null(PhotonNetwork.CurrentRoom);
        Do("type InputRoomID a-long-room-id", "click Main_Scripts.OnClick_JoinOrCreateRoom");
        Until(() => Scene == "Private_Game_Lobby");
        // The room keeps 4 players from pick 2, and the next test gets 3 from pick 1, so a pick of
        // index n gives n + 2 players.
        Assert.Equal(("a-long-room-id", 4), (PhotonNetwork.CurrentRoom.Name, PhotonNetwork.CurrentRoom.MaxPlayers));
    }

    [Fact]
    public void CreateRoom_TakesIdsOfOneToSevenCharactersAndTheChosenMax()
    {
        OnMainScreen();
        // An eight-character id is refused with an error; the seven-character one that follows is
        // accepted.
        Do("pick MaxPlayer 1", "type InputRoomID eightchr", "click PhotonSystem.CreateRoom");
        Assert.Contains("Create Room Error", Log);
        Do("type InputRoomID sevench", "click PhotonSystem.CreateRoom");
        Until(() => Scene == "Private_Game_Lobby");
        Assert.Equal(3, PhotonNetwork.CurrentRoom.MaxPlayers);
    }

    [Fact]
    public void JoinRoom_EntersAnotherPlayersRoomButNotAMissingOne()
    {
        OnMainScreen();
        Do("type InputRoomID nobody", "click PhotonSystem.JoinRoom");
        Assert.Contains("cannot enter room 'nobody'", Log);
        Assert.Equal("Main_Screen", Scene);
        Do("remote Bob join bobs", "type InputRoomID bobs", "click PhotonSystem.JoinRoom");
        Until(() => Scene == "Private_Game_Lobby");
        // Bob, who made the room, is listed first, and this client, having joined, is not master.
        Assert.Equal(new[] { "Bob", "小明" }, PhotonNetwork.PlayerList.Select(p => p.NickName));
        Assert.False(PhotonNetwork.IsMasterClient);
    }

    [Fact]
    public void Panels_OpenCloseAndReturn()
    {
        OnMainScreen();
        PanelsOpenCloseAndReturn("PanelManager_MainScn", "Setting_Panel", "Menu_Panel");
    }
}
