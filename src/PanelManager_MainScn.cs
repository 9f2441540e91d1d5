/*
 * Manages the main scene's panels and its scene changes. Start merges the inspector lists
 * init_start, shown at first, and init_close, hidden at first, into PanerlArray, and
 * LastPanelState holds a matching snapshot of which are active. Update retakes the snapshot
 * whenever a panel other than OpenedPanel changes state, so Close_and_Return_Panel restores the
 * layout from just before the last Open_Panel. Scenes are loaded by build index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;



public class PanelManager_MainScn : MonoBehaviour
{
    [SerializeField] private GameObject[] init_start;
    [SerializeField] private GameObject[] init_close;
       
    /// <summary>
    /// Build indices; they must match the scene order in the build settings.
    /// </summary>
    private int SCENE_LOGIN = 0;
    private int SCENE_Main = 1;
    private int SCENE_Friend = 2;
    private int SCENE_Private_Game = 3;
    private int SCENE_Battle = 4;
    private GameObject[] PanerlArray;
    private bool[] LastPanelState;
    // Shown by Open_Panel and kept out of the snapshot, so Close_and_Return_Panel hides it again.
    private GameObject OpenedPanel;
      

    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("Panel Manager Main Screen init");

        // Two start panels and three close panels give indices 0 and 1 from init_start and 2 to 4
        // from init_close.
        PanerlArray = new GameObject[init_start.Length + init_close.Length];
        for(int i = 0; i < init_start.Length; i++)
        {
            PanerlArray[i] = init_start[i];
        }
        for (int i = 0; i < init_close.Length; i++)
        {
            PanerlArray[init_start.Length + i] = init_close[i];
        }
        Panel_init();
    }

    // Update is called once per frame
    void Update()
    {
        // Any change outside OpenedPanel becomes the new restore point on the next frame.
        if (IsPanelChange())
        {
            Debug.Log("PanelChange");
            Remenber_Panel_State();
        }
    }

    public void Load_Friend_Screen()
    {
        SceneManager.LoadScene(SCENE_Friend);
    }

    public void Load_Main_Screen()
    {
        SceneManager.LoadScene(SCENE_Main);
    }

    public void Open_Panel(GameObject panel)
    {
        // Set before the snapshot so the opened panel's slot records false.
        OpenedPanel = panel;
        Remenber_Panel_State();
        panel.SetActive(true);
        
    }
    public void Close_Panel(GameObject panel)
    {
        // The snapshot is untouched here; Update records the change next frame unless the panel is
        // OpenedPanel.
        panel.SetActive(false);
    }

    public void Close_and_Return_Panel()
    {
        Return_Panel_Previous_State();
    }

    public void Return_Login()
    {
        SceneManager.LoadScene(SCENE_LOGIN);
    }

    private bool IsPanelChange()
    {
        for (int i = 0; i < PanerlArray.Length; i++)
        {
            // Null entries and the opened panel are skipped.
            if (PanerlArray[i] != null && PanerlArray[i] != OpenedPanel)
            {
                if (PanerlArray[i].activeSelf != LastPanelState[i])
                {                   
                    return true;
                }
            }
            
        }
        return false;
    }
    private void Remenber_Panel_State()
    {
        LastPanelState = new bool[PanerlArray.Length];

        for (int i = 0; i < PanerlArray.Length; i++)
        {
            // With the menu active and a settings panel opened, the menu's slot records true and
            // the settings slot false.
            LastPanelState[i] = PanerlArray[i].activeSelf && PanerlArray[i] != OpenedPanel;
        }
    }
    private void Return_Panel_Previous_State()
    {
        // Every entry is set to its recorded state, including panels untouched since the snapshot.
        for (int i = 0; i < PanerlArray.Length; i++)
        {
            PanerlArray[i].SetActive(LastPanelState[i]);
        }
    }

    /// <summary>
    /// Shows every init_start panel, hides every init_close panel, then records that layout as the
    /// first snapshot.
    /// </summary>
    private void Panel_init()
    {
        for (int i = 0; i < init_start.Length; i++)
        {
            init_start[i].SetActive(true);
        }
        for (int i = 0; i < init_close.Length; i++)
        {
            init_close[i].SetActive(false);
        }
        

        Remenber_Panel_State();
    }
}
