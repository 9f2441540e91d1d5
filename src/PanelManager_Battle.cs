/*
 * Keeps the battle scene's panels in one array, the init_start panels followed by the init_close
 * panels, and keeps a snapshot of which of them are active. Start builds the array, shows the
 * start panels, hides the rest and takes the first snapshot. Update retakes the snapshot whenever
 * a tracked panel changes. Open_Panel shows a panel kept out of the snapshot, so
 * Close_and_Return_Panel restores every panel and hides that one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PanelManager_Battle : MonoBehaviour
{
    [SerializeField] GameObject[] init_start;
    [SerializeField] GameObject[] init_close;
    [SerializeField] GameObject[] Player_Panel;
    [SerializeField] GameObject SelfPlayer_Panel;
    /// <summary>
    /// Indexes line up with LastPanelState; with 2 start and 3 close panels, the close panels sit
    /// at 2 to 4.
    /// </summary>
    GameObject[] PanerlArray;
    
    bool[] LastPanelState;
    // Shown by Open_Panel and kept out of the snapshot, so Close_and_Return_Panel hides it again.
    GameObject OpenedPanel;

    Color OnTurnColor;
    Color NormalColor;

    public bool isInit = true;
    // Start is called before the first frame update
    void Start()
    {
        OnTurnColor = new Color32(250, 224, 0,255);
        // White at alpha 100 of 255, so idle player panels are translucent.
        NormalColor = new Color32(255, 255, 255,100);
        PanerlArray = new GameObject[init_start.Length + init_close.Length];
        for(int i=0;i<init_start.Length;i++)
        {
            PanerlArray[i] = init_start[i];
        }
        for (int i = 0; i < init_close.Length; i++)
        {
            PanerlArray[init_start.Length + i] = init_close[i];
        }
        Panel_init();
        isInit = false;
    }

    // Update is called once per frame
    void Update()
    {
        if(IsPanelChange())
        {
            Debug.Log("PanelChange");
            Remenber_Panel_State();
        }
    }

    public void Set_PlayerPanel(int currentIndex,int mineIndex,string text,bool reset = false)
    {
        // An index past the player panels is ignored without a message.
        if(currentIndex>=Player_Panel.Length)
        {
            return;
        }
        // Hiding the close panels changes tracked state, so Update retakes the snapshot next frame
        // if any of them was showing.
        if(reset)
        {
            for(int i=0;i<init_close.Length;i++)
            {
                init_close[i].SetActive(false);
            }
        }
        int index = currentIndex;
        print($"currentIndex:{currentIndex}\tmineIndex:{mineIndex}\tindex:{index}\t{text}");
        
        // The label number is one-based: index 2 is shown as 3.
        Player_Panel[index].GetComponentInChildren<Text>().text = $"玩家{index+1}：{text}";  
      
        Player_Panel[index].gameObject.SetActive(true);
    }

    public void OnTurn(int currentIndex,int mineIndex = 0)
    {
        foreach (var item in Player_Panel)
        {
            item.GetComponent<Image>().color = NormalColor;
        }
    }

    public void Open_Panel(GameObject panel)
    {
        // Set before the snapshot so this panel is stored as hidden even if it is already showing,
        // and so IsPanelChange stops watching it.
        OpenedPanel = panel;
        Remenber_Panel_State();
        panel.SetActive(true);
    }

    public void Close_Panel(GameObject panel)
    {
        panel.SetActive(false);
    }

    public void Close_and_Return_Panel()
    {
        Return_Panel_Previous_State();
    }

    bool IsPanelChange()
    {
        for (int i = 0; i < PanerlArray.Length; i++)
        {
            // OpenedPanel stays set after a return, so that panel stays outside change tracking
            // until another panel is opened.
            if(PanerlArray[i]!=null && PanerlArray[i]!=OpenedPanel)
            if (PanerlArray[i].activeSelf != LastPanelState[i])
            {
                return true;
            }
        }
        return false;
    }

    void Remenber_Panel_State()
    {
        LastPanelState = new bool[PanerlArray.Length];
        for (int i=0;i<PanerlArray.Length;i++)
        {
            LastPanelState[i] = PanerlArray[i].activeSelf && PanerlArray[i] != OpenedPanel; 
        }
    }

    void Return_Panel_Previous_State()
    {
        for (int i = 0; i < PanerlArray.Length; i++)
        {
            PanerlArray[i].SetActive(LastPanelState[i]);
        }
    }

    void Panel_init()
    {
        for (int i = 0; i < init_start.Length; i++)
        {
            init_start[i].SetActive(true);
        }
        for(int i=0;i< init_close.Length; i++)
        {
            init_close[i].SetActive(false);
        }
        Remenber_Panel_State();
    }
}
