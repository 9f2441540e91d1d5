/*
 * Handles the login scene's buttons for registration, sign-in, sign-out, name change and starting
 * the game, plus a tip text that fades out. Registration runs in order: set doing_Reg, create the
 * account through LoginManager, create and load the user record through
 * FirebaseManager.Register_User, then clear doing_Reg. The auth state handler swaps between the
 * login and menu panels and, on sign-in, waits for the player record before showing the welcome
 * text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Firebase.Auth;

public class StartMenu : MonoBehaviour
{
    [SerializeField] LoginManager loginManager;             
    [SerializeField] PanelManager panelManager;             
    [SerializeField] InputField Login_inputEmail;           //登入email
    [SerializeField] InputField Login_inputPassword;        //登入password
    [SerializeField] InputField Reg_inputEmail;             //註冊email
    [SerializeField] InputField Reg_inputPassword;          //註冊密碼
    [SerializeField] InputField Reg_inputName;              //註冊name
    [SerializeField] InputField Change_Name;                //change name
    [SerializeField] GameObject panelLogin;                 
    [SerializeField] GameObject panelMenu;       
    [SerializeField] GameObject panelReg;  
    [SerializeField] GameObject panelChgName;
    [SerializeField] Text TextWarn;
    [SerializeField] Text Menu_wel;
    private FirebaseManager firebaseManager;
   

    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("Start Menu init");
        firebaseManager = FirebaseManager.Instance;
        // The handler reads firebaseManager.user, which FirebaseManager's own handler sets;
        // removed in OnDestroy.
        firebaseManager.auth.StateChanged += AuthStasteChanged;
    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// 註冊管理
    /// </summary>
    public void Register()
    {   
        // Set before account creation, so the sign-in that follows it does not try to load a
        // record that does not exist yet.
        firebaseManager.doing_Reg = true;
        StartCoroutine(Start_Register());
    }

    private IEnumerator Start_Register()
    {
        
        yield return StartCoroutine((loginManager.Register(Reg_inputEmail.text, Reg_inputPassword.text)));
        // No user after the wait means account creation failed; clearing the flag lets later
        // sign-ins load normally.
        if (firebaseManager.user == null)
        {
            firebaseManager.doing_Reg = false;
            yield break;
        }
        yield return StartCoroutine(firebaseManager.Register_User(Reg_inputName.text));
        firebaseManager.doing_Reg = false;
        Debug.Log("register ok");
    }

    /// <summary>
    /// 登入管理
    /// </summary>
    public void Login()
    {
        StartCoroutine(Start_Login(Login_inputEmail.text, Login_inputPassword.text));
    }

    private IEnumerator Start_Login(string email,string password)
    {
        loginManager.Login(email, password);

        // LoginManager sets check_login from its task callback; on success nothing more is done
        // here because the auth handler switches panels.
        yield return new WaitUntil(() => firebaseManager.check_login !=0 );

        if(firebaseManager.check_login == -1)
        {
            Debug.LogFormat("AUTH:{0}", firebaseManager.user);
            Show_Tips("登入失敗！");
        }

        }
   
    
    public void Logout()
    {

        loginManager.Logout();
        panelManager.Return_Login();
    }

    public void StartGame()
    {

        // Build index 1 is the scene PanelManager_MainScn names SCENE_Main.
        SceneManager.LoadScene(1);
    }
    public void Setting()
    {
        Show_Tips("test2");
    }
    public void change_name()
    {
        
        // The tip and the name refresh start without waiting for the update; get_PlayerName
        // returns at once when a player is already loaded, so the welcome text can show the name
        // from before the update.
        StartCoroutine(firebaseManager.Update_DB_User("name", Change_Name.text));
        Show_Tips("更改成功");
        StartCoroutine(get_PlayerName());
    }
    public void showDevoloper()
    {
        
        Show_Tips("測試一下");

    }



    #region Advance Function
    
    private void AuthStasteChanged(object sender, System.EventArgs eventArgs)
    {

        // The name-change panel is not touched here.
        if (firebaseManager.user == null)
        {
            panelLogin.SetActive(true);
            panelMenu.SetActive(false);
            panelReg.SetActive(false);
        }
        else
        {
            Show_Tips("登入成功！" + firebaseManager.user.Email);
            StartCoroutine(get_PlayerName());
            
            panelLogin.SetActive(false);
            panelMenu.SetActive(true);
            panelReg.SetActive(false);
        }
    }
    private void Show_Tips(string tip_text)
    {
        TextWarn.text = tip_text;
        // Alpha goes back to 1 because an earlier fade may have left the text transparent.
        TextWarn.color = new Color(TextWarn.color.r, TextWarn.color.g, TextWarn.color.b, 1f);
        // The tip stays opaque for 2 seconds, then fades over 2 seconds.
        StartCoroutine(FadeText(TextWarn, 2, 2));
    }

    IEnumerator FadeText(Text text, float fadeDuration,float fadeDelay)
    {
        // 等待淡出延遲時間
        yield return new WaitForSeconds(fadeDelay);

        // 保存原始顏色和目標顏色
        Color originalColor = text.color;
        // The start colour is read after the delay; one second into a two-second fade t is 0.5,
        // giving half of the starting alpha.
        Color targetColor = new Color(originalColor.r, originalColor.g, originalColor.b, 0f);

        // 計時器
        float elapsedTime = 0f;

        // 淡出文字
        while (elapsedTime < fadeDuration)
        {
            // 計算插值比例
            float t = elapsedTime / fadeDuration;

            // 使用插值更新文字顏色
            text.color = Color.Lerp(originalColor, targetColor, t);

            // 更新計時器
            elapsedTime += Time.deltaTime;

            // 等待下一幀
            yield return null;
        }

        // 確保文字完全透明
        text.color = targetColor;
    }
    
    private void OnDestroy()
    {
        Debug.Log("Start Menu Destroy");

        if (firebaseManager.auth != null)
        {
            firebaseManager.auth.StateChanged -= AuthStasteChanged;

        }

    }

    IEnumerator get_PlayerName()
    {
        // Waits until a named player exists, which after a fresh sign-in happens once
        // Update_Local_User has applied the reply.
        yield return new WaitUntil(() => firebaseManager.get_PlayerState());

        string name = firebaseManager.get_PlayerName();
        Menu_wel.text = name + "\u3000您好！";
    }
    #endregion
}
