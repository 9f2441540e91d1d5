/*
 * Checks the start menu's account flow against the user server that Play starts: registering,
 * logging in and out, renaming, panel switching, fading tips and the move to the main screen. Each
 * test starts a fresh game through Begin or Registered and drives it with typed host commands.
 * Results are read from UI texts, the Firebase current user, the server record fetched by uid and
 * the captured console log. Each call to Registered uses a new email, so accounts made by earlier
 * tests never get in the way.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class StartMenuTests
{
    [Fact]
    public void Register_MakesTheAccountItsRecordAndTheWelcome()
    {
        var email = Registered("阿華");
        Assert.Equal(email, User.Email);
        // The record can lag behind the welcome text, and Record returns null until the server has
        // it, so the test polls.
        Until(() => Record(User.UserId) != null);
        // A new record holds exactly these three string fields, starting at level 1 with 0 exp.
        Assert.Equal(new Dictionary<string, string> { ["name"] = "阿華", ["level"] = "1", ["exp"] = "0" }, Record(User.UserId));
        Assert.True(Shown("panelMenu"));
        Assert.False(Shown("panelReg"));
    }

    [Fact]
    public void Register_WithAUsedEmail_IsRefused()
    {
        var email = Registered();
        // Logging out first makes the second registration start signed out. The trailing "wait 2"
        // gives the refused call game time, since no Until follows.
        Do("click StartMenu.Logout", "click PanelManager.Login_to_Reg", $"type Reg_inputEmail {email}",
            "type Reg_inputPassword other", "type Reg_inputName 別人", "click StartMenu.Register", "wait 2");
        Assert.Contains("註冊失敗！(信箱已使用)", Log);
        Assert.Null(User);
        Assert.True(Shown("panelReg"));
        Assert.False(Shown("panelMenu"));
        // Logging in with the first password and still reading 小明 shows that the refused attempt
        // left the account unchanged.
        Do("click PanelManager.Reg_to_Login", $"type Login_inputEmail {email}", "type Login_inputPassword secret1",
            "click StartMenu.Login", "wait 2");
        Assert.Equal("小明", Record(User.UserId)["name"]);
    }

    [Fact]
    public void Login_ShowsTheTipAndTheNameReadFromTheServer()
    {
        var email = Registered("小華");
        // Begin restarts the game on the login panel, while the account stays on the server.
        Begin();
        Do($"type Login_inputEmail {email}", "type Login_inputPassword secret1", "click StartMenu.Login");
        Until(() => Text("Menu_wel") == "小華\u3000您好！");
        Assert.Equal("登入成功！" + email, Text("TextWarn"));
        Assert.True(Shown("panelMenu"));
        Assert.False(Shown("panelLogin"));
    }

    [Fact]
    public void Login_WithAWrongPassword_FailsAndALaterRightTrySucceeds()
    {
        var email = Registered();
        Begin();
        Do($"type Login_inputEmail {email}", "type Login_inputPassword wrong", "click StartMenu.Login");
        Until(() => Text("TextWarn") == "登入失敗！");
        Assert.Null(User);
        // Only the password is retyped, because the email field still holds the earlier entry.
        Do("type Login_inputPassword secret1", "click StartMenu.Login", "wait 1");
        Assert.Equal("登入成功！" + email, Text("TextWarn"));
        Assert.True(Shown("panelMenu"));
    }

    [Fact]
    public void Logout_ShowsTheLoginPanelAndClearsTheWarning()
    {
        Registered();
        // The warning is set by hand so the test can see Logout clear it.
        Find("LoginTextWarn").GetComponent<Text>().text = "warning";
        Do("click StartMenu.Logout");
        Assert.Null(User);
        Assert.True(Shown("panelLogin"));
        Assert.False(Shown("panelMenu"));
        Assert.Equal("", Text("LoginTextWarn"));
    }

    [Fact]
    public void ChangeName_UpdatesTheServerAndTheWelcome()
    {
        Registered();
        Do("click PanelManager.Menu_to_ChgName", "type Change_Name 大明", "click StartMenu.change_name");
        Assert.Equal("更改成功", Text("TextWarn"));
        Assert.Equal("大明\u3000您好！", Text("Menu_wel"));
        // The welcome text changes at once, but the server write is only awaited by polling.
        Until(() => Record(User.UserId)["name"] == "大明");
    }

    [Fact]
    public void Panels_SwitchAndCancelPutsBackTheStateBeforeTheLastChange()
    {
        Begin();
        string[] panels = { "panelLogin", "panelMenu", "panelReg", "panelChgName" };
        // Lists the visible panels in a fixed order, so "a,b" means both are shown.
        string shown() => string.Join(",", panels.Where(Shown));
        Assert.Equal("panelLogin", shown());
        Do("click PanelManager.Login_to_Reg");
        Assert.Equal("panelReg", shown());
        Do("click PanelManager.Cancel_Btn");
        Assert.Equal("panelLogin", shown());
        Do("click PanelManager.Login_to_Reg", "click PanelManager.Reg_to_Login");
        Assert.Equal("panelLogin", shown());
        Do("click PanelManager.Menu_to_ChgName");
        // Opening the rename panel from the login panel leaves panelLogin visible. Going back then
        // shows the menu beside it, until Return_Login resets to login alone.
        Assert.Equal("panelLogin,panelChgName", shown());
        Do("click PanelManager.ChgName_to_Menu");
        Assert.Equal("panelLogin,panelMenu", shown());
        Do("click PanelManager.Return_Login");
        Assert.Equal("panelLogin", shown());
    }

    [Fact]
    public void Tips_ShowTheirTextThenFadeAfterTwoSecondsOverTwo()
    {
        Begin();
        float alpha() => Find("TextWarn").GetComponent<Text>().color.a;
        // Times are game seconds run by the host. The checks sample the tip while it is held,
        // partway through the fade, and after it has gone.
        Do("click StartMenu.Setting", "wait 1.4");
        Assert.Equal("test2", Text("TextWarn"));
        Assert.Equal(1, alpha());
        Do("wait 1");
        Assert.InRange(alpha(), 0.1f, 0.9f);
        Do("wait 1.2");
        Assert.Equal(0, alpha());
        // A new tip after one has faded starts again at full alpha and is gone within 4 seconds.
        Do("click StartMenu.showDevoloper");
        Assert.Equal("測試一下", Text("TextWarn"));
        Assert.Equal(1, alpha());
        Do("wait 4");
        Assert.Equal(0, alpha());
    }

    [Fact]
    public void StartGame_OpensTheMainScreenAndKeepsTheManagers()
    {
        Registered();
        // Both managers are captured before the scene load so the test can check that they survive
        // it.
        GameObject firebase = Find("FirebaseManager"), player = Find("PlayerManager");
        Do("click StartMenu.StartGame");
        Assert.Equal("Main_Screen", Scene);
        // Unity treats a destroyed object as false, so these asserts show the managers were not
        // destroyed by the load.
        Assert.True(firebase);
        Assert.True(player);
        Assert.Same(firebase.GetComponent<FirebaseManager>(), FirebaseManager.Instance);
    }
}
