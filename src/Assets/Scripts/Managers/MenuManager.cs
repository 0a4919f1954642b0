/*
 * Draws the game's pad- and mouse-driven menus with immediate-mode GUI, picking one of several
 * screens from the current MenuState. Update turns stick, scroll-wheel and button input into a
 * highlighted row index (padId) and one-shot click flags. OnGUI reads those values to draw and
 * activate the buttons, then clears the flags. The Run* methods and QuitMenu switch screens and
 * the global game state, and entryPoint records which screen a Back press returns to. The Load and
 * Save screens draw from a slot list that a coroutine rebuilds, and they show only a placeholder
 * row while that coroutine runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuManager : MonoBehaviour
{
    public enum MenuState { Disable, Main, InGame, Options, Load, Save }
    
    public MenuState state = MenuState.Disable;
    
    public Texture2D      splash;
    public Texture2D      black;
    public GUISkin        skin;
    public Texture2D      france;
    public Texture2D      us;
    public Texture2D      uk;
    public Texture2D      title;

    /// <summary>
    /// Finds the tagged instance in the scene, or instantiates the prefab from Resources. A later
    /// call finds the new instance only if the prefab carries the same tag.
    /// </summary>
    public static MenuManager Get()
    {
        GameObject o = GameObject.FindGameObjectWithTag("MenuManager");
        if (o == null)
        {
            o = Instantiate(Resources.Load("Prefabs/Utils/Managers/menuManager")) as GameObject;
        }
        return o.GetComponent<MenuManager>();
    }
    #region private
    /// <summary>
    /// Index of the highlighted row. Update wraps it into the range 0 to padIdMax-1.
    /// </summary>
    private int padId = 0;
    private float vertical = 0;
    private float verticalWheel = 0;
    /// <summary>
    /// Set in Update and cleared at the end of OnGUI. OnGUI can run several times in one frame, so
    /// a press acts on only the first pass that sees it.
    /// </summary>
    private bool click = false;
    private bool backClick = false;

    /// <summary>
    /// Current screen width and height, refreshed at the start of each OnGUI pass.
    /// </summary>
    private float w = 1;
    private float h = 1;
    
    /// <summary>
    /// Number of selectable rows on the current screen. OnGUI resets it for each state.
    /// </summary>
    int padIdMax = 5;
        
    /// <summary>
    /// Screen that Back returns to from Options or Load. Start seeds it from the state set in the
    /// inspector.
    /// </summary>
    private MenuState entryPoint;
    private Localization localization;

    #endregion

    public MenuState GetState()
    {
        return state;
    }
    
    private int nbSlots = 5;
    
    /// <summary>
    /// One row of the Load and Save screens. The constructor's defaults describe an empty slot.
    /// </summary>
    private class SaveDisplayData
    {
        public bool      empty;
        public string    name;
        public float     playedTime;
        public string    place;
        public Vector3   position;
        public Texture2D screenshot;

        public SaveDisplayData()
        {
            empty      = true;
            name       = "-";
            playedTime = 0;
            place      = "-";
            position   = Vector3.zero;
            screenshot = null;
        }

        public override string ToString()
        {
            return name + "\n" +
                   playedTime + "\n" +
                   position;
        }
    }

    /// <summary>
    /// An empty slot shows the localized "emptySlot" line. Any other slot shows its localized place
    /// followed by the formatted play time.
    /// </summary>
    private string GetSaveName(SaveDisplayData d)
    {
        if (d.empty)
        {
            return localization.GetLine("emptySlot");
        }
        else
        {
            return localization.GetLine(d.place) + " " + Utils.FormatSeconds(d.playedTime);
        }
    }
    
    /// <summary>
    /// Builds a filled row from the static SaveData fields, so it describes whatever save data was
    /// loaded last.
    /// </summary>
    private SaveDisplayData GetSaveDisplayData()
    {
        SaveDisplayData data = new SaveDisplayData();
        data.empty = false;
        data.name = "Rock";
        data.playedTime = SaveData.playedTime;
        data.place = SaveData.level;
        data.position = SaveData.playerPosition;
        return data;
    }
    
    #region screenshot
    
    private string saveExtension = ".sav";
    private bool isSaving = false;

    /// <summary>
    /// StartCoroutine runs the coroutine at once up to its first yield, so isSaving is already true
    /// when this returns.
    /// </summary>
    private void ReadSaves()
    {
        StartCoroutine(ReadSavesCoroutine());
    }
    
    /// <summary>
    /// Rebuilds saves with one entry per slot. Screenshot textures from the previous list are
    /// destroyed first so they do not pile up.
    /// </summary>
    IEnumerator ReadSavesCoroutine()
    {
        isSaving = true;
        foreach (SaveDisplayData s in saves)
            Destroy(s.screenshot);
        saves.Clear();
        Debug.Log("Read saves start");

        SaveLoadManager saveload = SaveLoadManager.Get();

        // The current state is written to a backup before the loop and loaded back after it. The
        // loop loads each slot's data in turn and reads it through SaveData.
        saveload.Save("backup" + saveExtension, false);

        for (int i = 0; i < nbSlots; i++)
        {

            if (saveload.LoadSaveDataOnly("slot" + i + saveExtension))
            {
                Debug.Log("slot" + i + " is OK");
                
                SaveDisplayData d = GetSaveDisplayData();
                
                // Each filled slot has a screenshot file named after it with ".png" appended,
                // resolved against the working directory. The yield suspends the coroutine until
                // the file is read.
                WWW www = new WWW("file://" + System.IO.Path.GetFullPath("slot" + i + saveExtension + ".png"));
                yield return www;
                d.screenshot = www.texture;
                www.Dispose();

                saves.Add(d);
            }
            else
            {
                Debug.Log("slot" + i + " is empty");
                // Slots that fail to load still get a default entry, so the list always holds
                // nbSlots rows in slot order.
                saves.Add(new SaveDisplayData());
            }
        }

        saveload.LoadSaveDataOnly("backup" + saveExtension);

        Debug.Log("Read saves end");
        isSaving = false;
        yield return null;
    }
    #endregion

    private List<SaveDisplayData> saves = new List<SaveDisplayData>();
    
    // Use this for initialization
    void Start ()
    {
        // A menu state set in the inspector makes the scene open with that menu active.
        entryPoint = state;
        localization = MasterManager.Get().globalLocalization;

        if (entryPoint != MenuState.Disable)
        {
            GameManager.SetMenuGameState();
        }
    }
    
    // Update is called once per frame
    void Update () {
        // While the main menu is open, the camera is pinned to a fixed pose every frame.
        if (Camera.main && state == MenuState.Main)
        {
            Camera.main.transform.position = new Vector3(14.6f, 29.6f, -13.8f);
            Camera.main.transform.rotation = Quaternion.identity;
        }

        // Steps only when the axis crosses the threshold compared with last frame's value, so
        // holding the stick moves one row.
        if(MasterManager.input.GetAxisRaw("Vertical") > 0.5f && vertical <= 0.5f)
        {
            padId--;
        }
        if(MasterManager.input.GetAxisRaw("Vertical") < -0.5f && vertical >= -0.5f)
        {
            padId++;
        }
        
        if(MasterManager.input.GetAxisRaw("Mouse ScrollWheel") > 0 && verticalWheel <= 0)
        {
            padId--;
        }
        if(MasterManager.input.GetAxisRaw("Mouse ScrollWheel") < 0 && verticalWheel >= 0)
        {
            padId++;
        }
        
        // Wraps both ways. With padIdMax 6, -1 becomes 5 and 6 becomes 0 through the modulo.
        if(padId < 0)
        {
            padId = padIdMax-1;
        }
        padId = padId%padIdMax;
        
        vertical = MasterManager.input.GetAxisRaw("Vertical");
        verticalWheel = MasterManager.input.GetAxisRaw("Mouse ScrollWheel");
        
        click = MasterManager.input.GetButtonDown("Fire1") || MasterManager.input.GetButtonDown("Jump");
        backClick = MasterManager.input.GetButtonDown("Fire2") || MasterManager.input.GetButtonDown("Block");

    }
    
    void FixedUpdate()
    {

    }
    
    public void RunMainMenu()
    {
        // Resets the highlight and input flags so the press that opened the menu does not also
        // activate a button.
        padId = 0;
        click = false;
        backClick = false;
        
        state = MenuState.Main;
        
        GameManager.SetMenuGameState();
    }
    
    public void RunInGameMenu()
    {
        padId = 0;
        click = false;
        backClick = false;
        state = MenuState.InGame;
    
        GameManager.SetMenuGameState();
    }
    
    public void RunSaveMenu()
    {
        padId = 0;
        click = false;
        backClick = false;
        
        state = MenuState.Save;
        // Fills the slot list before the Save screen draws. It shows the placeholder until the
        // coroutine ends.
        ReadSaves();
        GameManager.SetMenuGameState();
    }

    public void QuitMenu()
    {
        GameManager.SetGameGameState();
        state = MenuState.Disable;
    }

    private bool Button( float x, float y, float w_, float h_ , string label)
    {
        return GUI.Button(new Rect(x*w, y*w, w_*w, h_*w), label);
    }
    /// <summary>
    /// Every pass redraws the whole active screen. Buttons return true on the pass where they are
    /// activated, and the branch then changes state directly.
    /// </summary>
    private void OnGUI()
    {
        // Draws nothing unless the global game state is Menu, which the Run* methods set and
        // QuitMenu clears.
        if (GameManager.GetGameState() != GameManager.GameState.Menu)
        {
            return;
        }

        w = Screen.width;
        h = Screen.height;
        GUI.skin = skin;
        GUI.depth = 7;
        
        // Font sizes follow screen height. Hovered pad buttons use a slightly larger base size (36
        // against 32).
        float factor = MasterManager.fontFactor * Screen.height;
        
        skin.button.fontSize = (int)(32 * factor);
        skin.toggle.fontSize = (int)(32 * factor);
        skin.label.fontSize = (int)(32 * factor);
        skin.GetStyle("PadButton").fontSize = (int)(32 * factor);
        skin.GetStyle("PadHoverButton").fontSize = (int)(36 * factor);
        
        skin.label.fontSize = (int)(120 * factor);
        skin.label.alignment = TextAnchor.UpperCenter;
        GUI.DrawTexture(new Rect(0 * w, 0.12f * h, w, h / 3.0f), title, ScaleMode.ScaleToFit);
        skin.label.alignment = TextAnchor.UpperLeft;
        
        skin.label.fontSize = (int)(32 * factor);

        
        if (localization == null)
        {
            localization = MasterManager.Get().globalLocalization;
        }

        if (localization == null)
        {
            return;
        }
        
        
        // Buttons are 0.4 of the screen width and 0.05 of its height, and rows start every 0.07 of
        // the height. hmargin is the leftover gap, for example 0.02 × 1080 = 21.6 px.
        float wb = 0.4f;
        float hb = 0.05f;
        float delta_  = 0.07f;
        float hmargin = (delta_ - hb)*h;


        if (state == MenuState.Main)
        {
            // Six rows, matching pad indices 0 to 5 below.
            padIdMax = 6;
            if (Utils.PadButton(new Rect((0.5f-wb/2)*w, 0.5F*h, wb*w, hb*h),localization.GetLine("newGame"),0,padId,click))
            {   
                QuitMenu();
                SaveData.Clear();
                StoryManager.Get().InitPlayerData();
                StoryManager.Get().LoadLevel("thiefGuild");
            }

            if(Utils.PadButton(new Rect((0.5f-wb/2)*w, (0.5f+delta_)*h, wb*w, hb*h),localization.GetLine("load"),1,padId,click))
            {
                ReadSaves();
                state = MenuState.Load;
                // Load and Options record the screen they came from, so their Back button returns
                // here.
                entryPoint = MenuState.Main;

                padId = 0;
            }
            
            if(Utils.PadButton(new Rect((0.5f-wb/2)*w, (0.5f+delta_*2)*h, wb*w, hb*h),localization.GetLine("options"),2,padId,click))
            {
                state = MenuState.Options;
                entryPoint = MenuState.Main;
            }
            if(Utils.PadButton(new Rect((0.5f-wb/2)*w, (0.5f+delta_*3)*h, wb*w, hb*h),localization.GetLine("credits"),3,padId,click))
            {   
                QuitMenu();
                StoryManager.Get().LoadLevel("credits");
            }
            
            if(Utils.PadButton(new Rect((0.5f-wb/2)*w, (0.5f+delta_*4)*h, wb*w, hb*h),localization.GetLine("websiteMenu"),4,padId,click))
            {   
				Application.OpenURL("http://www.gamestudio.example/");
            }
            if(Utils.PadButton(new Rect((0.5f-wb/2)*w, (0.5f+delta_*5)*h, wb*w, hb*h),localization.GetLine("quit"),5,padId,click))
            {   
                Application.Quit();
            }
        }
        else if (state == MenuState.InGame)
        {
            padIdMax = 5;
            // The back input also closes the in-game menu without choosing a row.
            if (Utils.PadButton(new Rect((0.5f - wb / 2) * w, 0.5F * h, wb * w, hb * h), localization.GetLine("backToGame"), 0,padId,click)||backClick)
            {
                QuitMenu();
            }

            if(Utils.PadButton(new Rect((0.5f-wb/2)*w, (0.5f+delta_)*h, wb*w, hb*h),localization.GetLine("newGame"),1,padId,click))
            {   
                QuitMenu();
                SaveData.Clear();
                StoryManager.Get().InitPlayerData();
                StoryManager.Get().LoadLevel("thiefGuild");
                
            }
            
            if(Utils.PadButton(new Rect((0.5f-wb/2)*w, (0.5f+delta_*2)*h, wb*w, hb*h),localization.GetLine("load"),2,padId,click))
            {
                ReadSaves();
                state = MenuState.Load;
                entryPoint = MenuState.InGame;

                padId = 0;
            }
            

            if(Utils.PadButton(new Rect((0.5f-wb/2)*w, (0.5f+delta_*3)*h, wb*w, hb*h),localization.GetLine("options"),3,padId,click))
            {
                state = MenuState.Options;
                entryPoint = MenuState.InGame;
            }
            
            if(Utils.PadButton(new Rect((0.5f-wb/2)*w, (0.5f+delta_*4)*h, wb*w, hb*h),localization.GetLine("quit"),4,padId,click))
            {   
                Application.Quit();
            }
        }
        else if(state == MenuState.Options)
        {
            padIdMax = 4;
            // Language 1 selects English and 0 French. The flag textures drawn below sit over
            // these two toggles.
            if (Utils.PadToggle(new Rect((0.5f - wb / 2) * w, 0.5F * h, wb * w, hb * h), PlayerPrefs.GetInt("Language") == 1, localization.GetLine("english"), 0, padId,click))
            {
                PlayerPrefs.SetInt("Language", 1);
                PlayerPrefs.Save();
            }
            if (Utils.PadToggle(new Rect((0.5f - wb / 2) * w, (0.5f + delta_) * h, wb * w, hb * h), PlayerPrefs.GetInt("Language") == 0, localization.GetLine("french"), 1,padId,click))
            {
                PlayerPrefs.SetInt("Language", 0);
                PlayerPrefs.Save();
            }
            
            GUI.DrawTexture(new Rect((0.5f - wb / 2) * w, 0.5F * h, hb*h*1.5f, hb*h), us);
            GUI.DrawTexture(new Rect((0.5f + wb / 2) * w - hb*h*1.5f, 0.5F * h, hb*h*1.5f, hb*h), uk);
            GUI.DrawTexture(new Rect((0.5f - wb / 2) * w, (0.5f + delta_) * h, hb*h*1.5f, hb*h), france);

            string cameraLabel = "Axe Y Camera: Normal";
            // The label reads Normal only when the factor is exactly 1. A missing key reads as 0,
            // so it shows Inverse, and one press stores 1.
            if (PlayerPrefs.GetFloat("CameraYFactor") != 1)
            {
                cameraLabel = "Axe Y Camera: Inverse";
            }
            
            if (Utils.PadButton(new Rect((0.5f - wb / 2) * w, (0.5f + delta_ * 2) * h, wb * w, hb * h), cameraLabel, 2,padId,click))
            {
                PlayerPrefs.SetFloat("CameraYFactor", PlayerPrefs.GetFloat("CameraYFactor") > 0 ? -1 : 1);
                PlayerPrefs.Save();
            }
            
            // Back is drawn one row lower than its pad index of 3, leaving a visual gap.
            if (Utils.PadButton(new Rect((0.5f - wb / 2) * w, (0.5f + delta_ * 4) * h, wb * w, hb * h), localization.GetLine("back"), 3, padId,click)||backClick)
            {
                state = entryPoint;
            }
        }
        else if(state == MenuState.Load)
        {
            // Slots take indices 0 to nbSlots-1, and Back takes nbSlots.
            padIdMax = nbSlots + 1;
            
            if (isSaving)
            {
                // Placeholder row with a fixed index and click set to false, shown while the slot
                // list is being rebuilt.
                Utils.PadButton(new Rect((0.5f - wb / 2) * w, 0.5F * h, wb * w, hb * h),"Checking Saves" , 0,1,false);
            }
            else
            {
                for (int i = 0; i < nbSlots && !isSaving; i++)
                {
                    if (i == padId)
                    {
                        if (saves[i].screenshot != null)
                        {
                            // The preview panel sits right of the buttons. It spans from the first
                            // to the last slot row: 0.07 × 4 + 0.05 = 0.33 of the height. A black
                            // frame is drawn first, with the screenshot inset by hmargin on each
                            // side.
                            float wp = (0.5f - wb / 2) * w - 2 * hmargin;
                            float hp = delta_ * (nbSlots - 1) * h + hb * h;
                            
                            GUI.DrawTexture(new Rect((0.5f + wb / 2) * w + hmargin , (0.5f) * h, wp , hp),black);
                            
                            GUI.DrawTexture(new Rect((0.5f + wb / 2) * w + 2 * hmargin , (0.5f) * h + hmargin, wp - 2 * hmargin  , hp - 2 * hmargin), saves[i].screenshot, ScaleMode.ScaleToFit);
                        }
                    }
                
                    if (Utils.PadButton(new Rect((0.5f - wb / 2) * w, (0.5f+delta_ * i) * h, wb * w, hb * h), GetSaveName(saves[i]), i, padId,click))
                    {
                        // Choosing an empty slot does nothing.
                        if (!saves[i].empty)
                        {
                            Debug.Log("Load " + i);
                            QuitMenu();
                            SaveLoadManager.Get().Load("slot" + i + saveExtension);
                        }
                    }
                }
                if (Utils.PadButton(new Rect((0.5f - wb / 2) * w, (0.5f + delta_ * (nbSlots + 1)) * h, wb * w, hb * h), localization.GetLine("back"), nbSlots, padId,click)||backClick)
                {
                    state = entryPoint;
                }
            }
        }
        else if(state == MenuState.Save)
        {
            padIdMax = nbSlots + 1;
            if (isSaving)
            {
                Utils.PadButton(new Rect((0.5f - wb / 2) * w, 0.5F * h, wb * w, hb * h), "Checking Saves", 0, 1, false);
            }
            else
            {
                for (int i = 0; i < nbSlots && !isSaving; i++)
                {
                    if (i == padId)
                    {
                        if (saves[i].screenshot != null)
                        {
                            float wp = (0.5f - wb / 2) * w - 2 * hmargin;
                            float hp = delta_ * (nbSlots - 1) * h + hb * h;
                            
                            GUI.DrawTexture(new Rect((0.5f + wb / 2) * w + hmargin , (0.5f) * h, wp, hp ),black);
                            
                            GUI.DrawTexture(new Rect((0.5f + wb / 2) * w + 2 * hmargin , (0.5f) * h + hmargin, wp - 2 * hmargin , hp - 2 * hmargin), saves[i].screenshot, ScaleMode.ScaleToFit);
                        }
                    }
                
                    
                
                    if (Utils.PadButton(new Rect((0.5f - wb / 2) * w, (0.5f+delta_ * i) * h, wb * w, hb * h), GetSaveName(saves[i]), i, padId,click))
                    {
                        Debug.Log("Save " + i);
                        // After writing a slot, the list is re-read so the new name and screenshot
                        // appear.
                        SaveLoadManager.Get().Save("slot" + i + saveExtension, true);
                        ReadSaves();
                    }
                }
                if (Utils.PadButton(new Rect((0.5f - wb / 2) * w, (0.5f + delta_ * (nbSlots + 1)) * h, wb * w, hb * h), localization.GetLine("back"), nbSlots, padId,click)||backClick)
                {
                    // Back from the Save screen closes the menu instead of returning to
                    // entryPoint.
                    QuitMenu();
                }
            }
        }
        // Consumes this frame's presses so later OnGUI passes do not repeat the action.
        click = false;
        backClick = false;
    }
}
