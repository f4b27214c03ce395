/*
 * Drives the in-game overlay. On start it hides the guide panel and, in relax mode, the time and
 * tile counters. It also builds one instruction string from localized parts chosen by platform.
 * Each frame it shows or hides the guide from the shared showInst flag, which the first key press
 * clears. Unless relax mode or a pending new game is set, it also advances the shared
 * UINavigation.timer and rewrites the time and tile counters.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGame : MonoBehaviour
{
    [Header("Interfaz general")]
    public Text textTime;
    /// <summary>
    /// Each Black text is given its plain counterpart's text every frame, so both always show the
    /// same string.
    /// </summary>
    public Text textTimeBlack;
    public Text textTiles;
    public Text textTilesBlack;

    [Header("Guia juego modo normal")]
    public GameObject panelGuiGame;
    public Text textGuideTitle;
    public Text textInstruction;

    /// <summary>
    /// Static, so other scripts can read or set it. Start seeds it from the settings value and
    /// Update clears it on any key press.
    /// </summary>
    public static bool showInst;
    public static bool gameOver;

    private string strInstructions;

    //---------------------------------------------------
    //interfaz__________________________________________
    //---------------------------------------------------

    private void Start()
    {
        showInst = UISettings.showInstructions;

        panelGuiGame.SetActive(false);
        textGuideTitle.gameObject.SetActive(false);
        textInstruction.gameObject.SetActive(false);

        if (UISettings.relaxMode)
        {
            textTime.gameObject.SetActive(false);
            textTiles.gameObject.SetActive(false);
            textTimeBlack.gameObject.SetActive(false);
            textTilesBlack.gameObject.SetActive(false);
        }
        
		// Mobile builds use the inst03m to inst05m keys in place of inst03 to inst05. The first
		// two parts are shared by both platforms.
		if (PlayIntroSound.mobile)
        {    
            // With defaultLanguage equal to 10 the parts are separated by blank lines. Any other
            // language joins them with nothing between, so any spacing must come from the
            // localized text itself.
            if (UISettings.defaultLanguage == 10)
                strInstructions = 
                    LanguageManager.GetText("inst01") + "\n\n" + 
                    LanguageManager.GetText("inst02") + "\n\n" +      
                    LanguageManager.GetText("inst03m") + "\n\n" + 
                    LanguageManager.GetText("inst04m") + "\n\n" + 
                    LanguageManager.GetText("inst05m");
            else
                strInstructions = 
                    LanguageManager.GetText("inst01") +
                    LanguageManager.GetText("inst02") +      
                    LanguageManager.GetText("inst03m") + 
                    LanguageManager.GetText("inst04m") + 
                    LanguageManager.GetText("inst05m");
        }
        else
        {
            if (UISettings.defaultLanguage == 10)
                strInstructions = 
                    LanguageManager.GetText("inst01") + "\n\n" +
                    LanguageManager.GetText("inst02") + "\n\n" +      
                    LanguageManager.GetText("inst03") + "\n\n" +        
                    LanguageManager.GetText("inst04") + "\n\n" + 
                    LanguageManager.GetText("inst05");
            else
                strInstructions = 
                    LanguageManager.GetText("inst01") +
                    LanguageManager.GetText("inst02") +      
                    LanguageManager.GetText("inst03") +        
                    LanguageManager.GetText("inst04") + 
                    LanguageManager.GetText("inst05");
        }
    }

    //---------------------------------------------------
    //update____________________________________________
    //---------------------------------------------------

    private void Update()
    {

        if (showInst)
        {
            // Once cleared, nothing in this class sets showInst back to true, so the guide stays
            // hidden for the rest of the scene.
            if (Input.anyKeyDown)
                showInst = false;
        }

        if (showInst == false)
        {
            panelGuiGame.SetActive(false);
        }
        else
        {
            panelGuiGame.SetActive(true);
            // The title is looked up again every frame while the guide is visible. The body is the
            // string built once in Start.
            HelperUI.TextControl(textGuideTitle, LanguageManager.GetText("inst0"), TextAnchor.MiddleCenter, false);
            HelperUI.TextControl(textInstruction, strInstructions, TextAnchor.MiddleLeft, true);
        }

        if (!UISettings.relaxMode && !UISettings.startNewGame)
        {
            // Time.deltaTime accumulates into the static timer, which outlives scene loads and
            // which UINavigation saves and resets. Example: a timer of 125.7 gives minutes 2 and
            // seconds 5, shown as 02:05.
            UINavigation.timer += Time.deltaTime;
            int minutes = (int)(UINavigation.timer / 60);
            int seconds = (int)(UINavigation.timer % 60);
            string niceTime = string.Format("{0:00}:{1:00}", minutes, seconds);
            textTime.text = LanguageManager.GetText("Time") + ": " + niceTime;
            textTimeBlack.text = textTime.text;
            textTiles.text = LanguageManager.GetText("Tiles") + ": " + CreateTiles.tilecount.ToString();
            textTilesBlack.text = textTiles.text;
        }
    }
}
