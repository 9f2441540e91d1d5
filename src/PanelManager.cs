/*
 * Switches the login scene between its login, menu, registration and name-change panels, taking a
 * snapshot of which panels are active before each switch so Cancel_Btn can restore it.
 * Panel_exchange hides one panel and shows another, and Panel_init shows only the login panel. The
 * snapshot array matches PanerlArray index for index, which Start builds.
 */
using UnityEngine;


public class PanelManager : MonoBehaviour
{
    [SerializeField] GameObject panelLogin;       //登入面板
    [SerializeField] GameObject panelMenu;
    [SerializeField] GameObject panelReg;         //註冊面板
    [SerializeField] GameObject panelChangeName;

    /// <summary>
    /// Fixed order: login, menu, registration, name change; LastPanelState uses the same indices.
    /// </summary>
    GameObject[] PanerlArray;
    private bool[] LastPanelState;

    void Start()
    {
        PanerlArray = new GameObject[] { panelLogin, panelMenu, panelReg, panelChangeName };

        Debug.Log("init panel");
        Panel_init();
    }
    void Update()
    {
    }
    



    /// <summary>
    /// 設定面板狀態(可用與不可用面板)
    /// </summary>
    /// <param name="available_p"></param>
    /// <param name="enable_p"></param>
    public void Panel_Activity(GameObject[] available_p, GameObject[] enable_p)
    {
        // The first array is activated before the second is deactivated, so an object in both ends
        // up inactive; the snapshot is not updated.
        for (int i = 0; i < available_p.Length; i++)
        {
            available_p[i].SetActive(true);
        }
        for (int i = 0; i < enable_p.Length; i++)
        {
            enable_p[i].SetActive(false);
        }

    }

    public void Login_to_Reg()
    {
        Panel_exchange(panelLogin, panelReg);
    }

    public void Reg_to_Login()
    {
        Panel_exchange(panelReg, panelLogin);
    }

    public void Menu_to_ChgName()
    {
        Panel_exchange(panelMenu, panelChangeName);
    }
    public void ChgName_to_Menu()
    {
        Panel_exchange(panelChangeName, panelMenu);
    }

    public void Return_Login()
    {
        // Shows only the login panel and replaces the snapshot with that layout.
        Panel_init();
    }

    public void Cancel_Btn()
    {
        Return_Panel_Previous_State();
    }

    public void Remenber_Panel_State()
    {
        // A new array each time, so the snapshot is a copy and later panel changes do not alter
        // it.
        LastPanelState = new bool[PanerlArray.Length];

        for (int i = 0; i < PanerlArray.Length; i++)
        {
            LastPanelState[i] = PanerlArray[i].activeSelf;
        }
    }
    public void Return_Panel_Previous_State()
    {
        // Needs an earlier snapshot; Start provides one through Panel_init.
        for (int i = 0; i < PanerlArray.Length; i++)
        {
            PanerlArray[i].SetActive(LastPanelState[i]);
        }
    }

    private void Panel_init()
    {
        panelLogin.SetActive(true);
        panelMenu.SetActive(false);
        panelReg.SetActive(false);
        panelChangeName.SetActive(false);

        Remenber_Panel_State();
    }

    private void Panel_exchange(GameObject p1, GameObject p2)
    {
        // The snapshot is taken before the switch, so cancelling after Login_to_Reg shows login
        // again and hides registration.
        Remenber_Panel_State();
        p1.SetActive(false);
        p2.SetActive(true);
    }

    
}
