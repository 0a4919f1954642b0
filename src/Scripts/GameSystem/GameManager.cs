/*
 * Keeps two static state layers: GameState and, within Game, InGameState. Changing state sets the
 * cursor, time scale and active camera. SetMenuGameState stores the cursor and time scale with
 * SaveContext, and SetGameGameState restores them with LoadContext. SetLoadingGameState first
 * resets that stored context to a hidden locked cursor and scale 1. In Play, Update eases the time
 * scale back toward 1. OnGUI re-applies cursor visibility on every GUI event.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
  public enum GameState
  {
    Game,
    Menu,
    Loading,
  }

  public enum InGameState
  {
    Play,
    Dialog,
    Cutscene,
    WeaponMenu,
    LinkMenu,
    FluteMenu
  }

  /// <summary>
  /// Static fields are shared by every instance, so all instances see one state.
  /// </summary>
  private static GameState gameState = GameState.Game;
  private static InGameState inGameState = InGameState.Play;

  /// <summary>
  /// These three statics hold the context that SaveContext writes and LoadContext applies.
  /// </summary>
  private static CursorLockMode lockCursor = CursorLockMode.Locked;
  private static bool showCursor;
  private static float timeScale = 1.0f;

  public static float timeSincePlay;

  private float timeScaleGoal = 1.0f;
  /// <summary>
  /// Only lowers the goal; a value above the current goal is ignored. Update then drifts the goal
  /// back up to 1.
  /// </summary>
  public void SetTimeScaleGoal (float t)
  {
    if (t < timeScaleGoal)
      timeScaleGoal = t;
  }
  
  private static void InitContext ()
  {
    ShowNoCursor();
    timeScale = 1.0f;
    Utils.TimeScale(timeScale);

    Debug.Log("init lock " + lockCursor + " show " + showCursor + " time " + timeScale);
  }

  private static void SaveContext ()
  {
    showCursor = Cursor.visible;
    lockCursor = Cursor.lockState;
    timeScale = Time.timeScale;

    Debug.Log("save lock " + lockCursor + " show " + showCursor + " time " + timeScale);
  }

  private static void LoadContext ()
  {
    Cursor.lockState = lockCursor;
    Cursor.visible = showCursor;
    Utils.TimeScale(timeScale);

    Debug.Log("load lock " + lockCursor + " show " + showCursor + " time " + timeScale);
  }

  public static void SetDialogInGameState (bool pause)
  {
    Debug.Log("set dialog inGameState");
    inGameState = InGameState.Dialog;
    // Pausing writes Time.timeScale directly instead of going through Utils.TimeScale.
    if (pause)
      Time.timeScale = 0f;
    else
      Utils.TimeScale(1f);
  }

  public static void SetDialogInGameState ()
  {
    SetDialogInGameState(false);
  }

  public static void SetPlayInGameState ()
  {
    Debug.Log("set play inGameState");
    inGameState = InGameState.Play;
    Utils.TimeScale(1f);
    Utils.SetActiveCamera(GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>());
  }

  public static void SetCutSceneInGameState ()
  {
    Debug.Log("set cutscene inGameState");
    inGameState = InGameState.Cutscene;
    Utils.TimeScale(1f);
  }

  public static void SetWeaponMenuInGameState ()
  {
    Debug.Log("set weaponMenu inGameState");
    inGameState = InGameState.WeaponMenu;
    Debug.Log("TimeScale 0!");
    Time.timeScale = 0f;
  }

  public static void SetFluteMenuInGameState ()
  {
    Debug.Log("set FluteMenu inGameState");
    inGameState = InGameState.FluteMenu;
    Debug.Log("TimeScale 0!");
    Time.timeScale = 0f;
  }

  public static void SetLinkMenuInGameState ()
  {
    Debug.Log("set linkMenu inGameState");
    Debug.Log("TimeScale 0!");
    inGameState = InGameState.LinkMenu;
    Utils.TimeScale(1.0f);
    // Needs an object tagged LinkCamera; without one, GetComponent is called on null and throws.
    Utils.SetActiveCamera(GameObject.FindGameObjectWithTag("LinkCamera").GetComponent<Camera>());
  }

  public static InGameState GetInGameState ()
  {
    return inGameState;
  }


  public static GameState GetGameState ()
  {
    return gameState;
  }

  public static void SetMenuGameState ()
  {
    Debug.Log("set menu state");
    gameState = GameState.Menu;
    SaveContext();
    

    // The title menu keeps time running; a menu opened in any other scene pauses the game.
    if (Application.loadedLevelName == "titleMenu")
      Utils.TimeScale(1f);
    else
      Time.timeScale = 0f;
  }

  public static void SetGameGameState ()
  {
    Debug.Log("set game state");

    gameState = GameState.Game;
    
    LoadContext();
  }

  public static void SetLoadingGameState ()
  {
    Debug.Log("set loading state");

    gameState = GameState.Loading;
    InitContext();

    // Saves the freshly initialised context, so the next SetGameGameState restores a hidden cursor
    // and scale 1.
    SaveContext();
  }

  static public GameManager Get ()
  {
    GameObject managerObj = GameObject.FindGameObjectWithTag("GameManager");
    if (managerObj == null)
      managerObj = (GameObject) Instantiate(Resources.Load("Prefabs/Utils/Managers/gameManager"));

    return managerObj.GetComponent<GameManager>();
  }

  /// <summary>
  /// Resets the statics, which would otherwise keep values left by an earlier instance.
  /// </summary>
  void Awake ()
  {
    gameState = GameState.Game;
    inGameState = InGameState.Play;
    SaveContext();
  }
  
  void Update ()
  {
    // Counts seconds of unbroken Play. It resets to 0 on any other state or when the player
    // pauses.
    if (GetGameState() == GameState.Game && GetInGameState() == InGameState.Play && !MasterManager.playerPause())
      timeSincePlay += Time.deltaTime;
    else
      timeSincePlay = 0f;

    if (GetGameState() == GameState.Game && GetInGameState() == InGameState.Play)
    {
      // Each frame both values move 4% of the way to their targets. For example, a goal of 0.5
      // becomes 0.52, and a time scale of 0.5 then becomes 0.5008.
      timeScaleGoal = Mathf.Lerp(timeScaleGoal, 1.0f, 0.04f);
      Utils.TimeScale(Mathf.Lerp(Time.timeScale, timeScaleGoal, 0.04f));
    }
  }

  public static void ShowCursor ()
  {
    Cursor.visible = true;
    Cursor.lockState = CursorLockMode.None;
  }

  public static void ShowNoCursor ()
  {
    Cursor.visible = false;
    Cursor.lockState = CursorLockMode.Locked;
  }

  void OnGUI ()
  {
    // Only WeaponMenu and FluteMenu show the cursor, and only outside the Menu and Loading states.
    // Every other case hides and locks it.
    if (gameState == GameState.Menu)
      ShowNoCursor();
    else if (gameState == GameState.Loading)
      ShowNoCursor();
    else if (inGameState == InGameState.WeaponMenu || inGameState == InGameState.FluteMenu)
      ShowCursor();
    else
      ShowNoCursor();
  }
}
