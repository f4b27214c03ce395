/*
 * Settings menu whose choices live in static fields, so they persist for the whole process and can
 * be read without a reference to this component. The UI toggle and slider callbacks write those
 * statics. Update polls them every frame: a language change starts the
 * LanguageManager.LoadLanguage coroutine and relabels the menu on the next frame, a difficulty or
 * relax-mode change raises startNewGame, and fasterRender switches the light's shadows. Start
 * records the current values and calls UpdateInterface, which writes the static state back onto
 * the widgets.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UISettings : MonoBehaviour
{
    static public int score = 0;
    static public int level = 1;

    static public float volumeFX = 1.0f;

    static public float volumeBG = 0.5f;

    float sizeScroll = 0.3f;

    /// <summary>
    /// Written only by the three difficulty callbacks; UpdateInterface treats any value other than
    /// 0, 1 or 2 as Beginner.
    /// </summary>
    static public int selectionLevel = 0;        // 0 Beginner, 1 Intermediate, 2 Advanced

    [Header("Toggle Menu Difficulty")]
    [SerializeField] public Text textDifficulty;
    [SerializeField] public GameObject buttonBeginner;
    [SerializeField] public GameObject buttonIntermediate;
    [SerializeField] public GameObject buttonAdvanced;

    [Header("Controls Volume")]
    [SerializeField] public Text textSoundsVolume;
    [SerializeField] public GameObject slideSoundsVolume;
    [SerializeField] public Text textMusicVolume;
    [SerializeField] public GameObject SlideMusicVolume;

    [Header("Center Buttons")]
    [SerializeField] public GameObject buttonTiteTable;
    [SerializeField] public GameObject buttonDownload;

    [Header("Toggle Menu Options")]
    [SerializeField] public GameObject optionFasterRender;
    [SerializeField] public GameObject optionInitialAnimation;
    [SerializeField] public GameObject optionShowTable;
    [SerializeField] public GameObject optionRelaxMode;
    [SerializeField] public GameObject optionShowInstructions;

    static public bool showInstructions;
    static public bool relaxMode;
    /// <summary>
    /// Snapshot of relaxMode from the previous frame; Update raises startNewGame when the two
    /// differ.
    /// </summary>
    static public bool prevRelaxMode;

    static public int widthLimit = 1280;

    static public int selectionSet;           // Select tile - table

    static public bool showTable;             // show Table

    static public bool initialAnimation;

    public Light mainLight;

    static public bool gamePad;

    /// <summary>
    /// Picks the download by Application.platform. The checks are separate ifs, but at most one can
    /// match because platform is a single value. On any other platform, such as iPhone or the macOS
    /// editor, only the log line runs.
    /// </summary>
    public void OnClickButtonDownload()
    {
        Debug.Log("Donwload...");

        if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            Application.OpenURL("https://downloads.example/MacJong/downloads/MacOSX/MacJong.zip");

        }

        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            Application.OpenURL("https://downloads.example/MacJong/downloads/Windows/MacJong.zip");

        }

        if(Application.platform == RuntimePlatform.WindowsEditor)
        {
            Application.OpenURL("https://downloads.example/MacJong/downloads/Windows/MacJong.zip");

        }

        if (Application.platform == RuntimePlatform.LinuxPlayer)
        {
            Application.OpenURL("https://downloads.example/MacJong/downloads/Linux/MacJong.zip");
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("https://downloads.example/MacJong/downloads/Android/MahJong.apk");
        }

    }

    /// <summary>
    /// Cycles through ten values: at 9 the increment gives 10, which wraps back to 0.
    /// </summary>
    public void OnClickButtonTileTable()
    { selectionSet++; if(selectionSet > 9) { selectionSet = 0; } }

    /// <summary>
    /// Slider callbacks store the raw slider value; UpdateInterface copies the values back onto the
    /// sliders.
    /// </summary>
    public void OnChangeValueSlideSoundsVolume(float value) { volumeFX = value; }

    public void OnChangeValueSlideMusicVolume(float value) { volumeBG = value; }

    public void OnClickOptionShowInstructions(bool isOn) { showInstructions = isOn; }

    /// <summary>
    /// A change here is seen by Update, which requests a new game.
    /// </summary>
    public void OnClickOptionRelaxMode(bool isOn) { relaxMode = isOn; }

    public void OnClickOptionShowTable(bool isOn) { showTable = isOn; }

    public void OnClickOptionInitialAnimation(bool isOn) { initialAnimation = isOn; }

    public void OnClickOptionFasterRender(bool isOn) { fasterRender = isOn; }

    /// <summary>
    /// Only the call with isOn true writes selectionLevel. The off call just turns its label white,
    /// so the order of the on and off callbacks cannot undo the new level.
    /// </summary>
    public void OnClickButtonAdvanced(bool isOn)
    {
        if (isOn) { selectionLevel = 2;  buttonAdvanced.GetComponentInChildren<Text>().color = Color.black; }
        else { buttonAdvanced.GetComponentInChildren<Text>().color = Color.white; }
    }

    public void OnClickButtonIntermediate(bool isOn)
    {
        if (isOn) { selectionLevel = 1;  buttonIntermediate.GetComponentInChildren<Text>().color = Color.black; }
        else { buttonIntermediate.GetComponentInChildren<Text>().color = Color.white; }
    }

    public void OnClickButtonBeginner(bool isOn)
    {
        if (isOn) { selectionLevel = 0; buttonBeginner.GetComponentInChildren<Text>().color = Color.black; }
        else { buttonBeginner.GetComponentInChildren<Text>().color = Color.white; }
    }

    /// <summary>
    /// Language index 0 to 11, in the same order as the switch in UpdateInterface; Update compares
    /// it with prevLang to detect a change.
    /// </summary>
    static public int defaultLanguage;
    [Header("Toggle Menu Language")]
    public GameObject buttonEnglish;
    public GameObject buttonFrench;
    public GameObject buttonGerman;
    public GameObject buttonItalian;
    public GameObject buttonPortuguese;
    public GameObject buttonSpanish;
    public GameObject buttonRussian;
    public GameObject buttonJapanese;
    public GameObject buttonChinese;
    public GameObject buttonKorean;
    public GameObject buttonArabic;
    public GameObject buttonHindi;

    static public string langsVersions;

    /// <summary>
    /// Turning a language toggle off leaves defaultLanguage unchanged; only the toggle turned on
    /// sets the index.
    /// </summary>
    public void OnClickButtonEnglish(bool isOn) { if (isOn) { defaultLanguage = 0; } }

    public void OnClickButtonFrench(bool isOn) { if (isOn) { defaultLanguage = 1; } }

    public void OnClickButtonGerman(bool isOn) { if (isOn) { defaultLanguage = 2; } }

    public void OnClickButtonItalian(bool isOn) { if (isOn) { defaultLanguage = 3; } }

    public void OnClickButtonPortuguese(bool isOn) { if (isOn) { defaultLanguage = 4; } }

    public void OnClickButtonSpanish(bool isOn) { if (isOn) { defaultLanguage = 5; } }

    public void OnClickButtonRussian(bool isOn) { if (isOn) { defaultLanguage = 6; } }

    public void OnClickButtonJapanese(bool isOn) { if (isOn) { defaultLanguage = 7; } }

    public void OnClickButtonChinese(bool isOn) { if (isOn) { defaultLanguage = 8; } }

    public void OnClickButtonKorean(bool isOn) { if (isOn) { defaultLanguage = 9; } }

    public void OnClickButtonArabic(bool isOn) { if (isOn) { defaultLanguage = 10; } }

    public void OnClickButtonHindi(bool isOn) { if (isOn) { defaultLanguage = 11; } }

    static public bool fasterRender;

    /// <summary>
    /// Set by Update when difficulty or relax mode changes; nothing in this class clears it.
    /// </summary>
    static public bool startNewGame;
    static public int prevlevel;

    static public string username = "";

    static public int tilesToScore = 1234567890;

    /// <summary>
    /// Index of the language whose load was last started; UpdateInterface selects the language
    /// toggle from this value, not from defaultLanguage.
    /// </summary>
    private int prevLang;
    private bool isMobile;
    /// <summary>
    /// Delays relabelling by one frame after a language load starts.
    /// </summary>
    private bool changeLanguage;

    // Start is called before the first frame update
    void Start()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            isMobile = true;
        }
        // Taking these snapshots first stops Update from treating the starting values as user
        // changes, which would reload the language or start a new game on the first frame.
        prevLang = defaultLanguage;
        prevlevel = selectionLevel;
        prevRelaxMode = relaxMode;
        // Setting a toggle's isOn fires its onValueChanged when the value changes, so the
        // callbacks above run and store the same values again.
        UpdateInterface();
    }

    // Update is called once per frame
    void Update()
    {
        // This check comes before the language check. For example, if defaultLanguage goes from 0
        // to 3 on frame N, the coroutine starts, prevLang becomes 3 and the flag is set; on frame
        // N+1 UpdateInterface relabels the menu.
        if (changeLanguage)
        {
            UpdateInterface();
            changeLanguage = false;
        }
        if (defaultLanguage != prevLang)
        {
            StartCoroutine(LanguageManager.LoadLanguage(UISettings.defaultLanguage));
            prevLang = defaultLanguage;
            changeLanguage = true;
        }
        // prevlevel is refreshed on every frame, so a change such as 0 to 2 raises startNewGame on
        // one frame only.
        if (prevlevel != selectionLevel)
        {
            startNewGame = true;
        }
        prevlevel = selectionLevel;
        // Reapplied on every frame, so the light follows the toggle immediately: no shadows when
        // fasterRender is on, soft shadows otherwise.
        if (fasterRender)
        {
            mainLight.shadows = LightShadows.None;
        }
        else
            mainLight.shadows = LightShadows.Soft;

        if (prevRelaxMode != relaxMode) { startNewGame = true; }
        prevRelaxMode = relaxMode;
    }

    public void UpdateInterface()
    {
        // Labels are looked up by key; the Beginner, Intermediate and Advanced buttons show the
        // Normal, Hard and Insane texts.
        textDifficulty.text = LanguageManager.GetText("Difficulty");
        buttonBeginner.GetComponentInChildren<Text>().text = LanguageManager.GetText("Normal");
        buttonIntermediate.GetComponentInChildren<Text>().text = LanguageManager.GetText("Hard");
        buttonAdvanced.GetComponentInChildren<Text>().text = LanguageManager.GetText("Insane");

        optionShowInstructions.GetComponentInChildren<Text>().text = LanguageManager.GetText("Show Instructions");
        optionRelaxMode.GetComponentInChildren<Text>().text = LanguageManager.GetText("Relax Mode");
        optionInitialAnimation.GetComponentInChildren<Text>().text = LanguageManager.GetText("Initial Animation");
        optionShowTable.GetComponentInChildren<Text>().text = LanguageManager.GetText("Show Table");
        optionFasterRender.GetComponentInChildren<Text>().text = LanguageManager.GetText("Faster Render");

        textSoundsVolume.text = LanguageManager.GetText("Sounds Volume");
        textMusicVolume.text = LanguageManager.GetText("Music Volume");

        buttonTiteTable.GetComponentInChildren<Text>().text = LanguageManager.GetText("Tiles & Table");

        // Turns on the toggle matching the stored level; setting isOn also runs that toggle's
        // callback, which darkens its label.
        switch(selectionLevel)
        {
            case 0: buttonBeginner.GetComponent<Toggle>().isOn = true;  break;
            case 1: buttonIntermediate.GetComponent<Toggle>().isOn = true;  break;
            case 2: buttonAdvanced.GetComponent<Toggle>().isOn = true;  break;
            default: buttonBeginner.GetComponent<Toggle>().isOn = true; break;
        }

        // Out-of-range indexes fall back to the English toggle.
        switch(prevLang)
        {
            case 0: buttonEnglish.GetComponent<Toggle>().isOn = true; break;
            case 1: buttonFrench.GetComponent<Toggle>().isOn = true;  break;
            case 2: buttonGerman.GetComponent<Toggle>().isOn = true;  break;
            case 3: buttonItalian.GetComponent<Toggle>().isOn = true; break;
            case 4: buttonPortuguese.GetComponent<Toggle>().isOn = true; break;
            case 5: buttonSpanish.GetComponent<Toggle>().isOn = true; break;
            case 6: buttonRussian.GetComponent<Toggle>().isOn = true; break;
            case 7: buttonJapanese.GetComponent<Toggle>().isOn = true; break;
            case 8: buttonChinese.GetComponent<Toggle>().isOn = true; break;
            case 9: buttonKorean.GetComponent<Toggle>().isOn = true; break;
            case 10: buttonArabic.GetComponent<Toggle>().isOn = true; break;
            case 11: buttonHindi.GetComponent<Toggle>().isOn = true; break;
            default: buttonEnglish.GetComponent<Toggle>().isOn = true; break;
        }

        // These lines only switch toggles on; a false static leaves a toggle that is already on
        // unchanged.
        if(showInstructions) { optionShowInstructions.GetComponent<Toggle>().isOn = true; }
        if(relaxMode) { optionRelaxMode.GetComponent<Toggle>().isOn = true; }
        if (showTable) { optionShowTable.GetComponent<Toggle>().isOn = true; }
        if (initialAnimation) { optionInitialAnimation.GetComponent<Toggle>().isOn = true; }
        if (fasterRender) { optionFasterRender.GetComponent<Toggle>().isOn = true; }

        slideSoundsVolume.GetComponent<Slider>().value = volumeFX;
        SlideMusicVolume.GetComponent<Slider>().value = volumeBG;

        // The download button is shown with its translated label only when the two PlayIntroSound
        // version values differ and PlayIntroSound.mobile is false; in every other case it is
        // hidden.
        if (PlayIntroSound.publmayorversion != PlayIntroSound.mayorversion)
        {
            if (PlayIntroSound.mobile == false)
            {
                buttonDownload.GetComponentInChildren<Text>().text = LanguageManager.GetText("Download New Version");
                buttonDownload.gameObject.SetActive(true);
            }
            else
            {
                buttonDownload.gameObject.SetActive(false);
            }
        }
        else
        {
            buttonDownload.gameObject.SetActive(false);
        }

    }

}
