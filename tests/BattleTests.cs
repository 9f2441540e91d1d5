/*
 * Drives the battle scene end to end through the static Play helpers: each test enters a battle
 * with InBattle, optionally naming remote players, scripts clicks, remote RPCs, drags, keys,
 * scrolls and waits with Do, and polls with Until for outcomes that arrive later. Expectations
 * come from the game's static state (Floor.Start_Floor and its links, Dice.Instance,
 * PhotonSystem_Battle.currentPlayerIndex, PhotonNetwork), from UI text and from the Log text.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class BattleTests
{
    static Transform Piece => GameObject.FindGameObjectWithTag("Player").transform;
    static Button DiceButton => Find("Dice_Btn").GetComponent<Button>();
    /// <summary>
    /// Compares ToString text, which rounds to two decimals, so float drift below that passes:
    /// 9.999 and 10.001 both print 10.00.
    /// </summary>
    static void At(Vector3 expected, Transform actual) => Assert.Equal(expected.ToString(), actual.position.ToString());
    static string Material(Floor floor) => floor.GetComponent<MeshRenderer>().material.name;

    [Fact]
    public void Board_LinksTheRingFromTheStartTileAndMarksIt()
    {
        InBattle();
        var path = new List<string>();
        var floor = Floor.Start_Floor;
        // Follows NextFloor from the start until it comes back round; the 20-step cap ends a chain
        // that never closes, which the twelve-name check then fails.
        do { path.Add(floor.name); floor = floor.NextFloor; } while (floor != Floor.Start_Floor && path.Count < 20);
        Assert.Equal(new[] { "Floor_0_0", "Floor_0_1", "Floor_0_2", "Floor_0_3", "Floor_1_3", "Floor_2_3",
            "Floor_3_3", "Floor_3_2", "Floor_3_1", "Floor_3_0", "Floor_2_0", "Floor_1_0" }, path);
        Assert.Equal("Floor_1_0", Floor.Start_Floor.PreviousFloor.name);
        Assert.Equal(("Floor_1_0", "Floor_0_0"), (Floor.Start_Floor.Right_Floor.name, Floor.Start_Floor.Left_Floor.name));
        Assert.Equal((10f, 40f, 20f, 50f), (Floor.Min_x, Floor.Max_x, Floor.Min_z, Floor.Max_z));
        Assert.Contains("null\tFloor_0_3\tFloor_1_3\tFloor_2_3\tFloor_3_3\tnull", Log);
        Assert.Equal("Start", Text("Start_Floor_Text"));
        Assert.Equal(Floor.Start_Floor.position, Find("Start_Floor_Text").transform.position);
    }

    [Fact]
    public void RoomOfOne_PutsThePieceOnTheStartTileWithDiePanelAndButton()
    {
        InBattle();
        Assert.Equal(Floor.Start_Floor.position, Piece.position);
        Assert.True(Dice.Instance);
        Assert.Equal("玩家1：小明", Text("Player_Text_1"));
        Assert.False(Shown("Player_Panel_2"));
        Assert.True(DiceButton.enabled);
    }

    [Fact]
    public void Throw_MovesThePieceByTheDieAlongThePathAndTheTurnComesBack()
    {
        InBattle();
        var dice = Dice.Instance;
        Do("click MapObject_Manager.ThrowDice", "click MapObject_Manager.ThrowDice");
        Assert.True(dice.transform.position.y > 12);
        Until(() => dice.DiceValue != 0);
        Assert.InRange(dice.DiceValue, 1, 6);
        var floor = Floor.Start_Floor;
        // The expected tile is DiceValue NextFloor steps on, so a 3 from Floor_0_0 lands on
        // Floor_0_3.
        for (int i = 0; i < dice.DiceValue; i++) floor = floor.NextFloor;
        // The piece finishes moving after the value is known, so its position is checked only once
        // the turn is logged back at index 0.
        Until(() => Log.Contains("currentPlayerIndex:0"));
        Assert.Equal(floor.position, Piece.position);
        Assert.Equal(("Material_Stand", "Material_Normal"), (Material(floor), Material(Floor.Start_Floor)));
        Assert.True(DiceButton.enabled);
    }

    [Fact]
    public void RoomOfTwo_TheTurnPassesToTheOtherAndTheirSyncTurnGivesItBack()
    {
        InBattle("Bob");
        Assert.Equal("玩家2：Bob", Text("Player_Text_2"));
        Do("click MapObject_Manager.ThrowDice");
        Until(() => !DiceButton.enabled);
        // While it is the other player's turn the button image is dimmed to alpha 50/255, about
        // 0.196, and it returns to 1 when the turn comes back.
        Assert.Equal(50 / 255f, Find("Dice_Btn").GetComponent<Image>().color.a);
        Assert.Equal(1, PhotonSystem_Battle.currentPlayerIndex);
        Do("remote Bob rpc SyncTurn 0");
        Assert.True(DiceButton.enabled);
        Assert.Equal(1, Find("Dice_Btn").GetComponent<Image>().color.a);
    }

    [Fact]
    public void Camera_FollowsIsDraggedWithinTheBoardReturnsAndZooms()
    {
        InBattle();
        var camera = Camera.main;
        At(Piece.position + new Vector3(-13, 35, -30), camera.transform);
        // A drag moves the camera off the follow offset; the second, ten times larger, stops at
        // (-15, 35, -20), so the camera is held within the board.
        Do("drag 40 0");
        At(new Vector3(-13, 35, -10), camera.transform);
        Do("drag 400 400");
        At(new Vector3(-15, 35, -20), camera.transform);
        Do("key Space");
        At(Piece.position + new Vector3(-13, 35, -30), camera.transform);
        // One notch narrows the view by 10, from 60 to 50; ten more stop at 20 and ten back stop
        // at 60, so it stays within 20..60.
        Do("scroll 1");
        Assert.Equal(50, camera.fieldOfView);
        Do("scroll 10");
        Assert.Equal(20, camera.fieldOfView);
        Do("scroll -10");
        Assert.Equal(60, camera.fieldOfView);
        // A camera that starts once the piece is there follows it too, within the board's bounds.
        UnityEngine.Object.Destroy(camera.GetComponent<Camera_Manager>());
        Do("wait 0.1");
        camera.gameObject.AddComponent<Camera_Manager>();
        Do("wait 1");
        At(Piece.position + new Vector3(-13, 35, -30), camera.transform);
    }

    [Fact]
    public void EndGame_AsMaster_DestroysPieceAndDieAndGoesBackToTheMainScreen()
    {
        InBattle("Bob");
        // Bob hands the turn on and leaves, so this client ends the game as master and alone.
        Do("remote Bob rpc SyncTurn 1", "remote Bob leave");
        GameObject piece = Piece.gameObject, dice = Dice.Instance.gameObject;
        Do("click MapObject_Manager.OnClick_EndGame");
        Until(() => Scene == "Main_Screen");
        Assert.DoesNotContain("exit", Log);
        Assert.False(piece);
        Assert.False(dice);
        Assert.Null(PhotonNetwork.CurrentRoom);
        // Only log text after this point is searched, so the "Button_Available" found must come
        // from the second game started below.
        int seen = Log.Length;
        Do("type InputRoomID again", "click Main_Scripts.OnClick_JoinOrCreateRoom");
        Until(() => Scene == "Private_Game_Lobby");
        Do("click PrivateGame_Lobby_Manager.OnClick_StratGame");
        Until(() => Log.Substring(seen).Contains("Button_Available"));
        Assert.Equal(Floor.Start_Floor.position, Piece.position);
        Assert.True(DiceButton.enabled);
    }

    [Fact]
    public void ForceClose_SetByAnotherClient_MakesThisOneLeave()
    {
        InBattle("Bob");
        Do("remote Bob set ForceClose true");
        Until(() => Scene == "Main_Screen");
        Assert.Contains("exit", Log);
        Assert.Null(PhotonNetwork.CurrentRoom);
    }

    [Fact]
    public void AnotherPlayerLeavingMidGame_RebuildsThePanels()
    {
        // With three players, Bob leaving drops the third panel and moves Ann up to the second.
        InBattle("Bob", "Ann");
        Assert.True(Shown("Player_Panel_3"));
        Do("remote Bob leave");
        Until(() => !Shown("Player_Panel_3"));
        Assert.Equal("玩家2：Ann", Text("Player_Text_2"));
    }

    [Fact]
    public void Panels_OpenCloseAndReturn()
    {
        InBattle();
        PanelsOpenCloseAndReturn("PanelManager_Battle", "Setting_Panel", "Player_Panel_1");
    }
}
