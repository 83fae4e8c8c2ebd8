/*
 * Holds the game's global state in static fields: a top-level game state, an in-game sub-state,
 * and a saved context of cursor lock, cursor visibility and time scale. Entering the menu saves
 * the live context and pauses, and returning to the game restores it. Entering loading resets the
 * context to a locked cursor at normal speed and saves that as the context to restore. The in-game
 * setters change the sub-state and set the time scale directly, pausing for the weapon and link
 * menus, and Update and OnGUI track play time and cursor state every frame.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {

    static bool lockCursor = true;
    static bool showCursor = false;


    static float timeScale = 1.0f;

    /// <summary>
    /// Seconds spent in continuous play; reset to zero whenever the game is outside the Game state
    /// with Play sub-state.
    /// </summary>
    public static float timeSincePlay;

    public enum GameState
    {
        Game = 0,
        Menu = 1,
        Loading = 2,
    }

    public enum InGameState
    {
        Play = 0,
        Dialog = 1,
        Cutscene = 2,
        WeaponMenu = 3,
        LinkMenu = 4
    }

    static GameState gameState;
    static InGameState inGameState;

    static void InitContext()
    {
        NoCursor();
        timeScale = 1.0f;
        Time.timeScale = timeScale;

        Debug.Log("init lock "+lockCursor+" show "+showCursor+" time "+timeScale);
    }

    //save state before pause
    static void SaveContext()
    {
        lockCursor = Screen.lockCursor;
        showCursor = Screen.showCursor;
        timeScale = Time.timeScale;
        Debug.Log("save lock "+lockCursor+" show "+showCursor+" time "+timeScale);
    }
    static void LoadContext()
    {
        Screen.lockCursor = lockCursor;
        Screen.showCursor = showCursor;
        Time.timeScale = timeScale;
        Debug.Log("load lock "+lockCursor+" show "+showCursor+" time "+timeScale);
    }

    /// <summary>
    /// True freezes time while the dialog is shown; false keeps time running at normal speed.
    /// </summary>
    public static void SetDialogInGameState(bool pause)
    {
        Debug.Log("set dialog inGameState");
        inGameState = InGameState.Dialog;
        if (pause)
        {
            Time.timeScale = 0.0f;
        }
        else
        {
            Time.timeScale = 1.0f;
        }
    }

    public static void SetDialogInGameState()
    {
        SetDialogInGameState(false);
    }

    public static void SetPlayInGameState()
    {
        Debug.Log("set play inGameState");
        inGameState = InGameState.Play;
        Time.timeScale = 1.0f;
    }

    public static void SetCutSceneInGameState()
    {
        Debug.Log("set cutscene inGameState");
        inGameState = InGameState.Cutscene;
        Time.timeScale = 1.0f;
    }

    public static void SetWeaponMenuInGameState()
    {
        Debug.Log("set weaponMenu inGameState");
        inGameState = InGameState.WeaponMenu;
        Time.timeScale = 0.0f;
    }

    public static void SetLinkMenuInGameState()
    {
        Debug.Log("set linkMenu inGameState");
        inGameState = InGameState.LinkMenu;
        Time.timeScale = 0.0f;
    }

    public static InGameState GetInGameState()
    {
       return inGameState;
    }

    public static GameState GetGameState()
    {
       return gameState;
    }

    public static void SetMenuGameState()
    {
        Debug.Log("set menu state");
        gameState = GameState.Menu;

        SaveContext();

        // Pauses the game behind the menu, except on the title menu level, where time keeps
        // running.
        Time.timeScale = 0.0f;

        if (Application.loadedLevelName == "titleMenu")
        {
            Time.timeScale = 1.0f;
        }
    }

    public static void SetGameGameState()
    {
        Debug.Log("set game state");
        gameState = GameState.Game;

        // Restores the cursor and time scale saved when the menu opened, so a game paused by a
        // weapon menu is still paused on return.
        LoadContext();
    }

    public static void SetLoadingGameState()
    {
        Debug.Log("set loading state");
        gameState = GameState.Loading;


        InitContext();
        // Saving right after the reset makes a later SetGameGameState restore a locked cursor and
        // time scale 1 rather than the settings from before loading.
        SaveContext();
    }

    public static GameManager Get()
    {
        GameObject go = GameObject.FindGameObjectWithTag("GameManager");
        if (go == null)
        {
            go = (GameObject)Instantiate(Resources.Load("Prefabs/Utils/Managers/gameManager"));
        }

        return go.GetComponent<GameManager>();

    }

    void Awake()
    {
        gameState = GameState.Game;
        inGameState = InGameState.Play;

        // Captures the starting cursor and time settings as the first saved context.
        SaveContext();
    }

    // Update is called once per frame
    void Update()
    {
        if (gameState == GameState.Game && inGameState == InGameState.Play)
        {
            timeSincePlay += Time.deltaTime;
        }
        else
        {
            timeSincePlay = 0;
        }
    }

    public static void Cursor()
    {
        Screen.lockCursor = false;
        Screen.showCursor = false;
    }

    public static void NoCursor()
    {
        Screen.lockCursor = true;
        Screen.showCursor = false;
    }

    void OnGUI()
    {
        // Reapplied on every GUI call, so the cursor follows state changes without the setters
        // touching it. Menus unlock the cursor, and a dialog does so only when it offers answers.
        if (gameState == GameState.Menu)
        {
            Cursor();
        }
        else if (gameState == GameState.Loading)
        {
            NoCursor();
        }
        else if (inGameState == InGameState.WeaponMenu || inGameState == InGameState.LinkMenu)
        {
            Cursor();
        }
        else if (inGameState == InGameState.Dialog && MasterManager.GetDialogPlayer().GetDialog().GetAnswersCount() > 0)
        {
            Cursor();
        }
        else
        {
            NoCursor();
        }
    }
}
