/*
 * Runs the menu bar shared by the Game, Settings, Scores and About scenes. On start it records the
 * active scene name, logs an analytics event, counts sessions in Game, and labels and highlights
 * the toggles. On macOS it also starts a loop that lowers the render rate while the screen is
 * still. Toggle callbacks load the matching scene, and the static timer is shared with the game
 * overlay. On quit it cancels the first request, writes settings and board state to PlayerPrefs,
 * then quits again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;

public class UINavigation : MonoBehaviour
{ 
    /// <summary>
    /// Elapsed play time in seconds. UIGame advances it, quitting saves it under Time, and starting
    /// a new game here zeroes it.
    /// </summary>
    public static float timer;

    public GameObject buttonGame;
    public GameObject buttonSetting;
    public GameObject buttonScores;
    public GameObject buttonAbout;
    public GameObject scrollbarVertical;
    public GameObject scrollbarHorizontal;

    private bool isMobile;
    private int currentLanguage;
    private string sceneName;
    /// <summary>
    /// Together with currentLanguage, this makes SetLanguageButtons relabel on the call after
    /// LanguageManager.loadedLang changes.
    /// </summary>
    private bool changeLanguage;
    /// <summary>
    /// Set at the end of Start. The Game toggle callbacks ignore events raised before that, such as
    /// those fired when InitializeInterfaz sets isOn.
    /// </summary>
    private bool loadedScene;
    private bool quitSaved;
    /// <summary>
    /// Pixels read on the previous end-of-frame pass. It starts empty, so the first comparison
    /// always counts as changed.
    /// </summary>
    private Color[] prevPixels = new Color[0];

    private float sizeScroll = 0.3f;  //always less than 1

    //---------------------------------------------------
    //inicialization____________________________________
    //---------------------------------------------------

    private void Start()
    {
        sceneName = SceneManager.GetActiveScene().name;

        if (sceneName != "Game")
            Cursor.visible = true;
        
        StartCoroutine(Analytiks.LogEvent("Load Scene"));

        if (sceneName == "Game") {
            Analytiks.session++;
            Analytiks.totalsessions++;
        }

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            isMobile = true;

        SetLanguageButtons();
        InitializeInterfaz();

        loadedScene = true;
        Application.targetFrameRate = 60;

        // Only the macOS player and editor run the still-screen check; other platforms keep the
        // default render interval.
        if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
        {
            StopCoroutine(EndOfFrameUpdate());
            StartCoroutine(EndOfFrameUpdate());
        }
    }

    IEnumerator EndOfFrameUpdate()
    {
        while (true)
        {
            // Waiting for the end of the frame lets ReadPixels copy the finished frame.
            yield return new WaitForEndOfFrame();

            // A held mouse button or any touch forces rendering every frame, so input feedback is
            // not delayed.
            if(Input.GetMouseButton(0) || Input.touchCount>0)
            {
                OnDemandRendering.renderFrameInterval = 1;
            }
            else
            {
                // Outside the Game scene, or for the one excluded UIAbout.appStore value,
                // rendering stays at every frame.
                if (sceneName == "Game" && UIAbout.appStore != AppStore.Oculus)
                {
                    // Reads at most a 512 by 512 area from the bottom-left corner. On a larger
                    // screen only that corner is compared, so changes elsewhere do not count. The
                    // texture is destroyed right after its pixels are copied, so no texture is
                    // left behind per pass.
                    var texture = new Texture2D(512, 512, TextureFormat.RGB24, false);
                    texture.ReadPixels(new Rect(0f, 0f, Mathf.Min(Screen.width, 512), Mathf.Min(Screen.height, 512)), 0, 0);
                    texture.Apply();
                    var pixels = texture.GetPixels(0);
                    Destroy(texture);

                    var unchanged = true;

                    // A length mismatch counts as changed, as on the first pass when prevPixels is
                    // empty. The loop stops at the first differing pixel.
                    if (pixels.Length == prevPixels.Length)
                    {
                        for (var i = 0; i < pixels.Length; i++)
                        {
                            if (pixels[i] != prevPixels[i])
                            {
                                unchanged = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        unchanged = false;
                    }

                    if (unchanged)
                    {
                        // Identical frames drop rendering to one frame in ten. At the 60 fps
                        // target that is about 6 rendered frames per second, and any difference
                        // restores every frame.
                        OnDemandRendering.renderFrameInterval = 10;
                    }
                    else
                    {
                        OnDemandRendering.renderFrameInterval = 1;
                    }
                    prevPixels = pixels;
                }
                else
                {
                    OnDemandRendering.renderFrameInterval = 1;
                }
            }
        }
    }

    //---------------------------------------------------
    //update____________________________________________
    //---------------------------------------------------

    void Update()
    {

        // In Settings the language can change while the scene stays open, so the labels are
        // rechecked every frame. Other scenes label the buttons only in Start.
        if (sceneName == "Settings")
        {
            SetLanguageButtons();
        }      
    }

    //---------------------------------------------------
    //Botones___________________________________________
    //---------------------------------------------------

    private void InitializeInterfaz()
    {
        // Setting isOn can invoke the toggle callbacks. No scene load is triggered because
        // loadedScene is still false and the other callbacks refuse the current scene name.
        buttonGame.GetComponent<Toggle>().isOn = (sceneName == "Game");
        buttonSetting.GetComponent<Toggle>().isOn = (sceneName == "Settings");
        buttonScores.GetComponent<Toggle>().isOn = (sceneName == "Scores");
        buttonAbout.GetComponent<Toggle>().isOn = (sceneName == "About");

        buttonGame.transform.GetChild(1).GetComponent<Text>().color = (sceneName=="Game")? Color.white : Color.white;
        // The current scene's toggle label turns black and the others white.
        buttonSetting.transform.GetChild(1).GetComponent<Text>().color = (sceneName == "Settings") ? Color.black : Color.white;
        buttonScores.transform.GetChild(1).GetComponent<Text>().color = (sceneName == "Scores") ? Color.black : Color.white;
        buttonAbout.transform.GetChild(1).GetComponent<Text>().color = (sceneName == "About") ? Color.black : Color.white;
    }

    private void SetLanguageButtons()
    {
        //en cada escena se setean los label de botones
        if (changeLanguage || sceneName != "Settings")
        {
            //toggle in color
            buttonGame.GetComponentsInChildren<Text>()[0].text = (sceneName == "Game") ? LanguageManager.GetText("New Game") : LanguageManager.GetText("Game");
            buttonSetting.GetComponentsInChildren<Text>()[0].text = LanguageManager.GetText("Settings");
            buttonScores.GetComponentsInChildren<Text>()[0].text = LanguageManager.GetText("Scores");
            buttonAbout.GetComponentsInChildren<Text>()[0].text = LanguageManager.GetText("About");

            //toggle out color
            if (sceneName == "Game")
            {
                // The second Text under each button is labelled only in the Game scene.
                buttonGame.GetComponentsInChildren<Text>()[1].text = (sceneName == "Game") ? LanguageManager.GetText("New Game") : LanguageManager.GetText("Game");
                buttonSetting.GetComponentsInChildren<Text>()[1].text = LanguageManager.GetText("Settings");
                buttonScores.GetComponentsInChildren<Text>()[1].text = LanguageManager.GetText("Scores");
                buttonAbout.GetComponentsInChildren<Text>()[1].text = LanguageManager.GetText("About");
            }
            changeLanguage = false;
        }
        if (currentLanguage != LanguageManager.loadedLang)
        {
            currentLanguage = LanguageManager.loadedLang;
            changeLanguage = true;
        }
    }

    // Toggle botones

    public void OnClickButtonGame(bool isOn)
    {
        if (loadedScene && isOn)
        {
            SceneManager.LoadScene("Game");
        }
    }

    public void OnClickButtonNewGame(bool isOn)
    {
        if (loadedScene && isOn)
        {
            // startNewGame and a zero timer are set in the same call that requests the load.
            // SceneManager.LoadScene completes on a later frame, so the Game scene starts with
            // them set. While startNewGame is set, UIGame stops the clock and SavePrefs clears the
            // saved board.
            SceneManager.LoadScene("Game");
            UISettings.startNewGame = true;
            timer = 0;
        }
    }

    public void OnClickButtonSettings(bool isOn)
    {
        // No load happens when the target is already the current scene, or before Start has
        // recorded a name.
        if (!string.IsNullOrEmpty(sceneName) && sceneName != "Settings" && isOn)
        { SceneManager.LoadScene("Settings"); }
    }

    public void OnClickButtonScores(bool isOn)
    {
        if (!string.IsNullOrEmpty(sceneName) && sceneName != "Scores" && isOn)
        { SceneManager.LoadScene("Scores"); }
    }

    public void OnClickButtonAbout(bool isOn)
    {
        if (!string.IsNullOrEmpty(sceneName) && sceneName != "About" && isOn)
        { SceneManager.LoadScene("About"); }
    }

    public void OnValueChangeSizeScrollbarVertical()
    {
        // Resets the handle size on every value change so it stays at sizeScroll.
        scrollbarVertical.GetComponent<Scrollbar>().size = sizeScroll;
    }

    public void OnValueChangeSizeScrollbarHorizontal()
    {
        scrollbarHorizontal.GetComponent<Scrollbar>().size = sizeScroll;
    }

    //---------------------------------------------------
    //SavePref__________________________________________
    //---------------------------------------------------

    void OnApplicationQuit()
    {
        // The Quit in SavePrefs comes back here: that time the quit goes ahead.
        if (quitSaved) return;
        quitSaved = true;
        // CancelQuit stops this first quit request. SavePrefs(true) then asks to quit again after
        // saving.
        Application.CancelQuit();
        StartCoroutine(Analytiks.LogEvent("Quit Game"));

        SavePrefs(true);
    }

    void SavePrefs(bool quitting)
    {
        // Settings are written one key each, with booleans stored as 1 or 0.
        PlayerPrefs.SetInt("TotalSessions", Analytiks.totalsessions);
        PlayerPrefs.SetFloat("VolumeFX", UISettings.volumeFX);
        PlayerPrefs.SetFloat("VolumeBG", UISettings.volumeBG);
        PlayerPrefs.SetInt("Level", UISettings.selectionLevel);
        PlayerPrefs.SetInt("TileSet", UISettings.selectionSet);
        PlayerPrefs.SetInt("ShowTable", UISettings.showTable ? 1 : 0);
        PlayerPrefs.SetInt("ShowInstructions", UISettings.showInstructions ? 1 : 0);    
        PlayerPrefs.SetInt("RelaxMode", UISettings.relaxMode ? 1 : 0);
        PlayerPrefs.SetInt("FasterRender", UISettings.fasterRender ? 1 : 0);
        PlayerPrefs.SetInt("Animate", UISettings.initialAnimation ? 1 : 0);
        PlayerPrefs.SetInt("Language", UISettings.defaultLanguage);
        PlayerPrefs.SetString("LangVersions", UISettings.langsVersions);
        PlayerPrefs.SetString("Username", UISettings.username);

        // A pending new game clears the saved board instead of saving the current one.
        if (!UISettings.startNewGame)
        {
            string s1 = "";
            string s2 = "";
            int lev, i, r;

            // Serializes every cell floor by floor, then row 0 to 19, then column 0 to 9, each
            // followed by a comma, and the trailing 0 closes the list. Example: with maxfloors 2,
            // each string holds 400 values plus the final 0. Each += builds a new string.
            for (lev = 0; lev < CreateTiles.maxfloors; lev++)
            {
                for (r = 0; r < 20; r++)
                {
                    for (i = 0; i < 10; i++)
                    {
                        int value = CreateTiles.NumsArray[r][i][lev];
                        s1 += value.ToString() + ",";

                        int value2 = CreateTiles.ActiveArray[r][i][lev];
                        s2 += value2.ToString() + ",";
                    }
                }
            }
            
            s1 += "0";
            s2 += "0";
            PlayerPrefs.SetString("xGame1", s1);
            PlayerPrefs.SetString("xGame2", s2);

            PlayerPrefs.SetInt("UndoMove", CreateTiles.undoMove);
            PlayerPrefs.SetFloat("Time", timer);
            // movescounter is stored under the BoardHeight key.
            PlayerPrefs.SetInt("BoardHeight", CreateTiles.movescounter);

            // tilesToScore is saved minus a fixed offset. The new-game branch writes the offset
            // alone, which equals a tilesToScore of 0 under the same encoding.
            r = UISettings.tilesToScore - 1234567890;
            PlayerPrefs.SetInt("xx", r);
        }
        else
        {
            PlayerPrefs.SetString("xGame1", "");
            PlayerPrefs.SetString("xGame2", "");
            PlayerPrefs.SetInt("UndoMove", 0);
            PlayerPrefs.SetFloat("Time", 0);
            PlayerPrefs.SetInt("BoardHeight", 0);
            PlayerPrefs.SetInt("xx", -1234567890);
        }

        // Flushes all keys to storage before the optional quit request.
        PlayerPrefs.Save();

        if (quitting)
        {
            Application.Quit(); //It will not clear the Game Screen
                                //in the Unity editor Play Mode.
        }
    }
}
