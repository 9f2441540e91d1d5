// The start, standing in for the Unity player: it builds each scene and prefab from code, as the missing
// .unity and prefab files would hold them (objects named after the fields that hold them, with just the
// components and values that the scripts use), loads scene 0 and runs frames, reading typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    /// <summary>Game seconds run per real second.</summary>
    public static double Speed = 1;

    static Host()
    {
        AddScene("Start_Menu", BuildStartMenu);
        AddScene("Main_Screen", BuildMainScreen);
        AddScene("Friend_Screen", () => Add<PanelManager_MainScn>("panelManager_MainScn"));
        AddScene("Private_Game_Lobby", BuildRoom);
        AddScene("Battle_Screen", BuildBattle);
        PhotonNetwork.Prefabs["Photon_Qin"] = () => Prefab("Photon_Qin", "Player").AddComponent<Player_System>().gameObject;
        PhotonNetwork.Prefabs["PhotonDice"] = () => Prefab("PhotonDice", "Dice").AddComponent<Dice>().gameObject;
    }

    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null && Do(line)) { }
    }

    /// <summary>Forgets every object and room, then loads scene 0.</summary>
    public static void Start()
    {
        Runtime.Reset();
        PhotonNetwork.Reset();
        SceneManager.LoadScene(0);
        Run(0.5f);
    }

    public static void Run(float seconds)
    {
        for (var end = Time.time + seconds - 0.001f; Time.time < end;)
        {
            Runtime.Frame();
            Thread.Sleep(TimeSpan.FromSeconds(Time.deltaTime / Speed));
        }
    }

    /// <summary>Runs one typed command, then a short while of frames; false once it is quit.</summary>
    public static bool Do(string line)
    {
        var words = line.Split('#')[0].Trim().Split(' ', 3);
        string arg(int i) => words.Length > i ? words[i] : "";
        float number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
        try
        {
            switch (words[0])
            {
                case "": return true;
                case "quit": return false;
                case "wait": Run(number(arg(1))); return true;
                case "show": Show(); return true;
                case "click": Click(arg(1), arg(2)); break;
                case "type": Runtime.Find(arg(1)).GetComponent<InputField>().text = arg(2); break;
                case "pick": Runtime.Find(arg(1)).GetComponent<Dropdown>().value = int.Parse(arg(2)); break;
                case "key": Input.KeysDown.Add(Enum.Parse<KeyCode>(arg(1))); break;
                case "scroll": Input.ScrollWheel = number(arg(1)); break;
                case "drag":
                    Input.MouseDown = Input.MouseHeld = true;
                    Runtime.Frame();
                    Input.mousePosition += new Vector3(number(arg(1)), number(arg(2)), 0);
                    Runtime.Frame();
                    Input.MouseHeld = false;
                    break;
                case "remote": Remote(PhotonNetwork.Other(arg(1)), arg(2).Split(' ')); break;
                default: Console.WriteLine($"unknown command: {words[0]}"); return true;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine($"{line}: {(e is TargetInvocationException t ? t.InnerException : e).Message}");
        }
        Run(0.5f);
        return true;
    }

    /// <summary>Calls a public method on the active component of that type, as a button's OnClick does.</summary>
    static void Click(string target, string text)
    {
        var name = target.Split('.');
        var component = Runtime.Active<Component>().First(c => c.GetType().Name == name[0]);
        var method = component.GetType().GetMethod(name[1]);
        var type = method.GetParameters().FirstOrDefault()?.ParameterType;
        object arg = type == null ? null : type == typeof(GameObject) ? Runtime.Find(text)
            : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        method.Invoke(component, type == null ? null : new[] { arg });
    }

    static void Remote(Client client, string[] words)
    {
        switch (words[0])
        {
            case "join": client.Join(words[1]); break;
            case "leave": client.Leave(); break;
            case "spawn": client.Spawn(words[1], Floor.Start_Floor ? Floor.Start_Floor.position : Vector3.zero); break;
            case "rpc": client.Rpc(words[1], int.TryParse(words[2], out var n) ? n : (object)words[2]); break;
            case "set": client.Set(words[1], bool.Parse(words[2])); break;
        }
    }

    /// <summary>Prints every active object with what it shows.</summary>
    static void Show()
    {
        foreach (var go in Runtime.Active<Transform>().Select(t => t.gameObject))
        {
            var shows = go.GetComponents<Component>().Select(c => c switch
            {
                Text t => $"text \"{t.text}\" {t.color}",
                InputField f => $"input \"{f.text}\"",
                Slider s => $"slider {s.value}/{s.maxValue}",
                Button b => $"button enabled {b.enabled} interactable {b.interactable}",
                Image i => $"image {i.color}",
                Canvas v => $"canvas {(v.enabled ? "on" : "off")}",
                Dropdown d => $"dropdown {d.options[d.value].text}",
                MeshRenderer m => $"material {m.material?.name}",
                Camera a => $"field of view {a.fieldOfView}",
                _ => null,
            }).Where(s => s != null).ToList();
            if (go.tag is "Player" or "Dice" or "MainCamera") shows.Add($"at {go.transform.position}");
            Console.WriteLine($"{go.name}: {string.Join(", ", shows)}");
        }
    }

    static GameObject Obj(string name, GameObject parent = null, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.parent = parent?.transform;
        return go;
    }

    static T Add<T>(string name, GameObject parent = null) where T : Component, new() => Obj(name, parent).AddComponent<T>();

    static void Set(object target, string field, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
            t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.SetValue(target, value);
    }

    /// <summary>Registers a scene whose objects, once built, get their serialized fields filled by Wire.</summary>
    static void AddScene(string name, Action build) => Runtime.AddScene(name, () => { build(); Wire(); });

    /// <summary>
    /// Fills each serialized field that is still empty, as the scene file would: with the object named after
    /// the field, or its component of the field's type; an array of objects left empty is an empty array.
    /// </summary>
    static void Wire()
    {
        foreach (var b in Runtime.Active<MonoBehaviour>())
            for (var t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(b) != null) continue;
                    if (f.FieldType.IsSZArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                        f.SetValue(b, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    else if (typeof(Object).IsAssignableFrom(f.FieldType) && Runtime.Find(f.Name) is GameObject go)
                        f.SetValue(b, f.FieldType == typeof(GameObject) ? go : go.GetComponents<Component>().FirstOrDefault(f.FieldType.IsInstanceOfType));
                }
    }

    static void BuildStartMenu()
    {
        Add<FirebaseManager>("FirebaseManager");
        Add<PlayerManager>("PlayerManager");
        var canvas = Add<Canvas>("Canvas").gameObject;
        var login = Obj("panelLogin", canvas);
        Add<InputField>("Login_inputEmail", login);
        Add<InputField>("Login_inputPassword", login);
        Add<Text>("Menu_wel", Obj("panelMenu", canvas));
        var reg = Obj("panelReg", canvas);
        Add<InputField>("Reg_inputEmail", reg);
        Add<InputField>("Reg_inputPassword", reg);
        Add<InputField>("Reg_inputName", reg);
        var chgName = Obj("panelChgName", canvas);
        Add<InputField>("Change_Name", chgName);
        Add<Text>("TextWarn", canvas);
        Add<Text>("LoginTextWarn", canvas);
        Add<LoginManager>("loginManager");
        Set(Add<PanelManager>("panelManager"), "panelChangeName", chgName);
        Add<StartMenu>("StartMenu");
    }

    static void BuildMainScreen()
    {
        var lobby = Add<Canvas>("Lobby").gameObject;
        foreach (var name in new[] { "WranText", "WranIcon", "User_Name", "UserLevel", "UserExp", "UserID", "Inline_CountPlayer" })
            Add<Text>(name, lobby);
        Add<Slider>("ExpSlider", lobby);
        var menu = Obj("Menu_Panel", lobby);
        var setting = Obj("Setting_Panel", lobby);
        var joinRoom = Add<Canvas>("JoinRoom").gameObject;
        var maxPlayer = Add<Dropdown>("MaxPlayer", joinRoom);
        maxPlayer.options = new[] { "2", "3", "4" }.Select(s => new Dropdown.OptionData(s)).ToList();
        Add<InputField>("InputRoomID", joinRoom);
        Add<Text>("RoomIDListText", joinRoom);
        Add<Text>("RoomPlayerCountListText", joinRoom);
        var panels = Add<PanelManager_MainScn>("panelManager_MainScn");
        Set(panels, "init_start", new[] { menu });
        Set(panels, "init_close", new[] { setting });
        Add<CanvasManager>("canvasManager");
        Add<PhotonSystem>("photonSystem");
        var main = Add<Main_Scripts>("Main_Scripts");
        maxPlayer.onValueChanged = value => main.OnDrop_UpdateMaxPlayer();
    }

    static void BuildRoom()
    {
        Add<Text>("RoomTitle").text = "自訂房間";
        Add<Text>("RoomInfo");
        Add<Text>("RoomChat");
        Add<Button>("Button_StartGame");
        Add<PhotonSystem_PrivateGameLobby>("photonSystem");
        Add<PrivateGame_Lobby_Manager>("PrivateGame_Lobby_Manager");
    }

    /// <summary>
    /// A ring of 12 tiles, 4 by 4 and ten units apart, from (10, 20) to (40, 50), on a ground box; the die's
    /// spawn point, (31, 0, 40), lies in the ring's hole.
    /// </summary>
    static void BuildBattle()
    {
        Add<PhotonSystem_Battle>("PhotonSystem_Battle");
        var model = Obj("Model_Floor");
        var tiles = new List<GameObject>();
        for (int i = 0; i < 16; i++)
        {
            int x = i % 4, z = i / 4;
            if (x % 3 != 0 && z % 3 != 0) continue;
            var tile = Obj($"Floor_{x}_{z}", model);
            tile.transform.position = new Vector3(10 + 10 * x, 0, 20 + 10 * z);
            tile.AddComponent<BoxCollider>().size = new Vector3(9, 1, 9);
            tile.AddComponent<MeshRenderer>();
            tiles.Add(tile);
        }
        var ground = Obj("Ground");
        ground.transform.position = new Vector3(25, -1, 35);
        ground.AddComponent<BoxCollider>().size = new Vector3(60, 1, 60);

        var canvas = Add<Canvas>("Player_Canvas").gameObject;
        var playerPanel = Obj("Player_Panel", canvas);
        var panels = Enumerable.Range(1, 4).Select(i =>
        {
            var panel = Add<Image>($"Player_Panel_{i}", playerPanel).gameObject;
            Add<Text>($"Player_Text_{i}", panel);
            return panel;
        }).ToArray();
        var battlePanels = Add<PanelManager_Battle>("PanelManager");
        Set(battlePanels, "init_start", new[] { playerPanel });
        Set(battlePanels, "init_close", panels.Append(Obj("Setting_Panel", canvas)).ToArray());
        Set(battlePanels, "Player_Panel", panels);
        var button = Obj("Dice_Btn", canvas, "Dice_Btn");
        button.AddComponent<Button>();
        button.AddComponent<Image>();

        var map = Obj("MapObject_Manager");
        map.AddComponent<PhotonView>();
        var manager = map.AddComponent<MapObject_Manager>();
        Set(manager, "Model_Floor", new[] { model });
        Set(manager, "Start_Floor", tiles[0]);
        Set(manager, "Predict_First_Direction", MapObject_Manager.Direction.front);
        Set(manager, "Material_Normal", new Material { name = "Material_Normal" });
        Set(manager, "Material_Stand", new Material { name = "Material_Stand" });
        var camera = Obj("Main Camera", tag: "MainCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<Camera_Manager>();
    }

    static GameObject Prefab(string name, string tag)
    {
        var go = Obj(name + "(Clone)", tag: tag);
        go.AddComponent<PhotonView>();
        go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>();
        return go;
    }
}
