using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Firebase.Auth;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The tests share the stand-ins' statics, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the game through the host's typed commands, against the user server on a free port.</summary>
static class Play
{
    static readonly string url;
    static readonly StringWriter log = new StringWriter();
    static int users;

    static Play()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        UserServer.Server.Start(port);
        url = $"http://127.0.0.1:{port}/user";
        Environment.SetEnvironmentVariable("DB_URL", url);
        Console.SetOut(TextWriter.Synchronized(log));
        Host.Speed = 10;
    }

    /// <summary>A new game on scene 0, with the game's statics as a new start has them.</summary>
    public static void Begin()
    {
        Game_Player.isMoving = false;
        Host.Start();
        log.GetStringBuilder().Clear();
    }

    public static string Log => log.ToString();
    public static string Scene => SceneManager.GetActiveScene().name;
    public static FirebaseUser User => FirebaseAuth.DefaultInstance.CurrentUser;
    public static GameObject Find(string name) => Runtime.Find(name);
    public static string Text(string name) => Find(name).GetComponent<Text>().text;
    public static bool Shown(string name) => Find(name).activeInHierarchy;

    public static void Do(params string[] lines)
    {
        foreach (var line in lines) Host.Do(line);
    }

    /// <summary>Runs frames until the condition holds, and fails if it does not within that game time.</summary>
    public static void Until(Func<bool> condition, float seconds = 30)
    {
        for (float t = 0; t < seconds && !condition(); t += 0.1f) Host.Run(0.1f);
        Assert.True(condition(), Log);
    }

    public static Dictionary<string, string> Record(string uid)
    {
        using var client = new HttpClient();
        var response = client.GetAsync($"{url}/get/{uid}").Result;
        return response.IsSuccessStatusCode
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(response.Content.ReadAsStringAsync().Result) : null;
    }

    /// <summary>A new game with a new account of that name, signed in on the menu panel.</summary>
    public static string Registered(string name = "小明")
    {
        Begin();
        string email = $"player{++users}@example.com";
        Do("click PanelManager.Login_to_Reg", $"type Reg_inputEmail {email}", "type Reg_inputPassword secret1",
            $"type Reg_inputName {name}", "click StartMenu.Register");
        Until(() => Text("Menu_wel") == name + "\u3000您好！" && Log.Contains("register ok"));
        return email;
    }

    /// <summary>Signed in on the main screen, its profile shown and in the Photon lobby.</summary>
    public static void OnMainScreen(string name = "小明")
    {
        Registered(name);
        Do("click StartMenu.StartGame");
        Until(() => Scene == "Main_Screen" && Log.Contains("Join Lobby"));
    }

    /// <summary>In the waiting room of that id for four, made by this player, with these other players joined.</summary>
    public static void InRoom(string id, params string[] others)
    {
        OnMainScreen();
        Do("pick MaxPlayer 2", $"type InputRoomID {id}", "click Main_Scripts.OnClick_JoinOrCreateRoom");
        Until(() => Scene == "Private_Game_Lobby");
        foreach (var other in others) Do($"remote {other} join {id}");
        Until(() => Text("RoomInfo").Contains($"玩家人數:{1 + others.Length}"));
    }

    /// <summary>In a battle that this player started, the others' pieces spawned, the dice button set.</summary>
    public static void InBattle(params string[] others)
    {
        InRoom("arena", others);
        Do("click PrivateGame_Lobby_Manager.OnClick_StratGame");
        Until(() => Scene == "Battle_Screen" && Floor.Start_Floor);
        foreach (var other in others) Do($"remote {other} spawn Photon_Qin");
        Until(() => Log.Contains("Button_Available"));
    }

    /// <summary>Open_Panel shows the panel, Close_Panel hides it, Close_and_Return_Panel puts back the state before it.</summary>
    public static void PanelsOpenCloseAndReturn(string manager, string panel, string other)
    {
        Do($"click {manager}.Open_Panel {panel}");
        Assert.True(Shown(panel));
        Do($"click {manager}.Close_and_Return_Panel");
        Assert.False(Shown(panel));
        Assert.True(Shown(other));
        Do($"click {manager}.Open_Panel {panel}");
        Do($"click {manager}.Close_Panel {panel}");
        Assert.False(Shown(panel));
        Do($"click {manager}.Close_and_Return_Panel");
        Assert.False(Shown(panel));
        Assert.True(Shown(other));
    }
}
