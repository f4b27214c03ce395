/*
 * Runs the scores scene. It fetches a global list from a web service, keeps a local top-ten list
 * in PlayerPrefs, and offers to post the last game's score when it beats the last global entry.
 * Start takes the score from UISettings, zeroes it there, starts the global download and builds
 * the local list. Both set updateScore, so the next Update redraws through showGUIScores. The
 * Global and Local toggles pick the displayed list. Posting first validates the entered name with
 * the server, then sends the score with a hash, then reloads the global list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIScores : MonoBehaviour
{
    [Header("Interfaz general")]
    public Text textScoreTitle;
    public GameObject toggleMenu;
    public GameObject buttonLocal;
    public GameObject buttonGlobal;

    [Header("Componentes panel lista global")]
    public GameObject panelListScoreGlobal;
    public Text textListOrderGlobal;
    public Text textListPlayerNameGlobal;
    public Text textListScoreGlobal;
    public GameObject scrollBarListScoreGlobal;
    public Text textErrorMessageGlobal;

    [Header("Componentes panel lista local")]
    public GameObject panelListScoreLocal;
    public Text textListOrderLocal;
    public Text textListScoreLocal;
    public GameObject scrollBarListScoreLocal;
    public Text textErrorMessageLocal;

    [Header("Componentes panel de registro")]
    public GameObject panelRegisterScore;
    public Text textScoreEnterName;
    public InputField inputRegisterName;
    public GameObject buttonPost;
    public GameObject buttonRegister;

    /// <summary>
    /// Static, so it outlives scene reloads. Once it is set, the post prompt is not offered again.
    /// </summary>
    public static bool posted;

    private string puntajes;
    /// <summary>
    /// Score on the last line of the global list. The final score must be positive and exceed it,
    /// and it must itself be above 0, before the post prompt shows.
    /// </summary>
    private int lastscore;
    private int selectionList;
    private List<int> pscores;

    private string secretKey = "YOUR_SECRET_KEY"; //Edit this value and make sure it's the same
    //on the web server.
    private string addScoreUrl = "https://www.quabetix.com/MahJong/addscore.php?"; //be sure to add a ? to your url
    private string highscoreUrl = "https://www.quabetix.com/MahJong/display.php";
    private string validateUrl = "https://www.quabetix.com/forum/validuser.php?";

    private int linecount = 3;
    private int secondscore = 20;

    /// <summary>
    /// Number of local scores kept, under the keys MyScore0 upward.
    /// </summary>
    private int numberMaxListScore = 10;

    private string[] lines = new string[0];
    private string[] words = new string[0];

    //---------------------------------------------------
    //parametros________________________________________
    //---------------------------------------------------

    private string errormsgGlobal = "";
    private string errormsgLocal = "";
    private string numberlist = "";
    private string playerlist = "";
    private string scoreList = "";
    private string numberListLocal = "";
    private string scoreListLocal = "";
    private int finalScore;
    private bool mobile;
    /// <summary>
    /// Set by the global download and by the local list build. Update redraws once and clears it,
    /// so coroutine results reach the screen on the next frame.
    /// </summary>
    private bool updateScore;
    
    private float sizeScroll = 0.3f;  //always less than 1

    //---------------------------------------------------
    //initialize________________________________________
    //---------------------------------------------------

    void Start()
    {
        initializeInterfaz();
        
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            mobile = true;
 
        //Save the score in this variable to use it later after the game was resetted.
        finalScore = UISettings.score;
        // Zeroing the shared score means a later visit reads 0, and showGUIScores treats 0 as
        // nothing to post.
        UISettings.score = 0;

        //Retrieve the name from the PlayerPrefs if it exists.
        inputRegisterName.text = UISettings.username;

        // The download spans several frames while getLocalScore finishes at once. The first
        // showGUIScores therefore draws an empty global list, which fills in after updateScore is
        // set.
        StartCoroutine(getGlobalScores());
        getLocalScore();
        showGUIScores();
    }

    public void OnValueChangeSizeGlobal()
    {
        scrollBarListScoreGlobal.GetComponent<Scrollbar>().size = sizeScroll;
    }

    public void OnValueChangeSizeLocal()
    {
        scrollBarListScoreLocal.GetComponent<Scrollbar>().size = sizeScroll;
    }

    //---------------------------------------------------
    //update____________________________________________
    //---------------------------------------------------

    void Update()
    {
        // Scrollbar handle sizes are forced back to sizeScroll every frame.
        OnValueChangeSizeGlobal();
        OnValueChangeSizeLocal();

        if (!string.IsNullOrEmpty(errormsgGlobal))
        {
            HelperUI.TextControl(textErrorMessageGlobal, errormsgGlobal, TextAnchor.MiddleCenter, false);
        }
        else
            textErrorMessageGlobal.gameObject.SetActive(false);

        if (!string.IsNullOrEmpty(errormsgLocal))
        {
            HelperUI.TextControl(textErrorMessageLocal, errormsgLocal, TextAnchor.MiddleCenter, false);
        }
        else
            textErrorMessageLocal.gameObject.SetActive(false);

        if(updateScore)
        {
            showGUIScores();
            updateScore = false;
        }
    }

    //---------------------------------------------------
    //Botones___________________________________________
    //---------------------------------------------------

    private void initializeInterfaz()
    {
        textScoreTitle.gameObject.SetActive(false);
        panelListScoreGlobal.gameObject.SetActive(false);
        panelListScoreLocal.gameObject.SetActive(false);
        panelRegisterScore.gameObject.SetActive(false);

        toggleMenu.gameObject.SetActive(true);
        // Setting isOn can raise onClickButtonGlobal, which selects the global list.
        buttonGlobal.GetComponent<Toggle>().isOn = true;
        buttonGlobal.GetComponentInChildren<Text>().text = LanguageManager.GetText("Global");
        buttonLocal.GetComponentInChildren<Text>().text = LanguageManager.GetText("Local");
    }

    public void onClickButtonGlobal(bool isOn)
    {
        if (isOn)
        {
            // selectionList 0 means the global list and 1 means the local list.
            selectionList = 0;
            buttonGlobal.GetComponentInChildren<Text>().color = Color.black;

            // Clearing the message also hides a download error until the next download sets it
            // again.
            errormsgGlobal = "";
            showGUIScores();
        }
        else
        {
            buttonGlobal.GetComponentInChildren<Text>().color = Color.white;
        }
    }

    public void onClickButtonLocal(bool isOn)
    {
        if (isOn)
        {
            selectionList = 1;
            buttonLocal.GetComponentInChildren<Text>().color = Color.black;

            errormsgLocal = "";
            showGUIScores();
        }
        else
        {
            buttonLocal.GetComponentInChildren<Text>().color = Color.white;
        }
    }

    public void onClickButtonRegister()
    {
        Application.OpenURL("https://www.quabetix.com/Forums/register.html");       
    }

    public void onClickButtonPost()
    {
        // The typed name is stored in UISettings before checks and cut to 25 characters. The
        // placeholder Username or an empty name is rejected silently, leaving the prompt open.
        UISettings.username = inputRegisterName.text;
  
        //Text cut if length larger than 25 characters
        if (UISettings.username.Length > 25)
        {
            UISettings.username = UISettings.username.Substring(0, 25);
        }

        if (UISettings.username != "Username" && UISettings.username != "")
        {
            panelRegisterScore.gameObject.SetActive(false);
            StartCoroutine(postScore(finalScore));
        }
    }

    //---------------------------------------------------
    //Post______________________________________________
    //---------------------------------------------------

    IEnumerator postScore(int score)
    {
        errormsgGlobal = LanguageManager.GetText("LoadingScores");
        //Valid user
        WWWForm formValid = new WWWForm();
        formValid.AddField("forum_user", UISettings.username);
        UnityEngine.Networking.UnityWebRequest validUser = UnityEngine.Networking.UnityWebRequest.Post(validateUrl, formValid);
        yield return validUser.SendWebRequest();
        // The score is sent only when the request succeeds and the reply body is exactly EXISTS.
        if (validUser.result != UnityEngine.Networking.UnityWebRequest.Result.ConnectionError && 
            validUser.result != UnityEngine.Networking.UnityWebRequest.Result.ProtocolError && 
            validUser.downloadHandler.text == "EXISTS")
        {
            //Post Score
            string hash = Md5.Md5Sum(UISettings.username + score + secretKey);
            // Only the name is URL-escaped; the score is a plain integer.
            string post_url = addScoreUrl + "name=" + UnityEngine.Networking.UnityWebRequest.EscapeURL(UISettings.username) + "&score=" + score + "&hash=" + hash;
            UnityEngine.Networking.UnityWebRequest hs_post = UnityEngine.Networking.UnityWebRequest.Get(post_url);
            yield return hs_post.SendWebRequest();
            if (hs_post.result == UnityEngine.Networking.UnityWebRequest.Result.ConnectionError || 
                hs_post.result == UnityEngine.Networking.UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(hs_post.error);
                errormsgGlobal = LanguageManager.GetText("ScoresInternetToPost");
                panelListScoreGlobal.gameObject.SetActive(true);
                // posted is set on failure too, so a failed send does not bring the prompt back.
                posted = true;
            }
            else
            {
                Debug.Log(hs_post.downloadHandler.text);
                posted = true;
                PlayerPrefs.SetString("Username", UISettings.username);
                // After one second the global list is reloaded, which sets updateScore and
                // redraws.
                yield return new WaitForSeconds(1);
                StartCoroutine(getGlobalScores());
            }
            hs_post.Dispose();
        }
        else
        {
            if (validUser.result == UnityEngine.Networking.UnityWebRequest.Result.ConnectionError || 
                validUser.result == UnityEngine.Networking.UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(validUser.error);
                errormsgGlobal = LanguageManager.GetText("ScoresInternetToPost");
                panelListScoreGlobal.gameObject.SetActive(true);
                posted = true;
            }
            // CLEAR means the name is not registered. Any other reply without a network error
            // changes nothing, so errormsgGlobal keeps the loading text.
            if (validUser.downloadHandler.text == "CLEAR")
            {
                errormsgGlobal = LanguageManager.GetText("ScoresRegister");
                panelListScoreGlobal.gameObject.SetActive(true);
                posted = true;
            }
        }
        validUser.Dispose();
    }

    //---------------------------------------------------
    //GetPost___________________________________________
    //---------------------------------------------------

    IEnumerator getGlobalScores()
    {
        errormsgGlobal = LanguageManager.GetText("LoadingScores");
        UnityEngine.Networking.UnityWebRequest hs_get = UnityEngine.Networking.UnityWebRequest.Get(highscoreUrl);
        yield return hs_get.SendWebRequest();

        if (hs_get.result == UnityEngine.Networking.UnityWebRequest.Result.ConnectionError || 
            hs_get.result == UnityEngine.Networking.UnityWebRequest.Result.ProtocolError)
        {
            Debug.Log(hs_get.error);
            errormsgGlobal = LanguageManager.GetText("ScoresInternetToGet");
        }
        else
        {
            puntajes = hs_get.downloadHandler.text;
            // Each line holds a rank, a name that may contain spaces, and a score as the last
            // word. The piece after the final newline is not treated as a row, so linecount is one
            // less than the split count. Example: "1 Ann 500\n2 Bob Lee 400\n" splits into 3
            // pieces, linecount 2, lastscore 400.
            lines = puntajes.Split("\n"[0]);
            linecount = lines.Length - 1;

            // get last score, when the list has one
            if (linecount > 0)
            {
                words = lines[linecount - 1].Split(" "[0]);
                // int.Parse throws if the last word is not a number.
                lastscore = int.Parse(words[words.Length - 1]);
            }

            // get score minus 1
            if (lines.Length>9 && !string.IsNullOrEmpty(lines[9]))
            {
                var tenthWords = lines[9].Split(" "[0]);
                secondscore = int.Parse(tenthWords[tenthWords.Length - 1]);
            }

            // viene como texto en lines[cada linea]
            // se separan por espacios con words
            if (lines.Length > 1)
            {
                errormsgGlobal = "";
                numberlist = "";
                playerlist = "";
                scoreList = "";
                for (int i = 0; i < lines.Length - 1; i++)
                {
                    // separador de linea
                    words = lines[i].Split(" "[0]);
                    numberlist += "\n\n" + words[0];
                    // The name is the text between the first and last words. Example: "2 Bob Lee
                    // 400" has length 13, so Substring(1, 13-3-1) gives " Bob Lee " and the next
                    // line drops the trailing space.
                    playerlist += "\n\n" + lines[i].Substring(words[0].Length, lines[i].Length - words[words.Length - 1].Length - words[0].Length);
                    playerlist = playerlist.Substring(0, playerlist.Length - 1);
                    // The n0 format adds group separators from the current culture, so 12345 shows
                    // as 12,345 under an English culture.
                    scoreList += "\n\n" + String.Format("{0:n0}", int.Parse(words[words.Length - 1]));
                }
                // Each entry was prefixed with two newlines. Dropping one character leaves a
                // single newline before the first entry.
                numberlist = numberlist.Substring(1);
                playerlist = playerlist.Substring(1);
                scoreList = scoreList.Substring(1);
            } 
            else
            {
                errormsgGlobal = ""; // no scores yet: the list stays empty
            }
        }
        hs_get.Dispose();
        updateScore = true;
    }

    private void getLocalScore()  //10 max puntajes guarda e imprime win y lose
    {
        errormsgLocal = LanguageManager.GetText("LoadingScores");
        numberListLocal = "";
        scoreListLocal = "";

        // Missing keys read as 0. After sorting ascending, finalScore replaces the lowest entry
        // only if it is larger, and the list is saved. Example: nine 0s and 300 with finalScore
        // 200 replaces a 0, while a finalScore of 0 never enters.
        pscores = new List<int>();
        for (int i = 0; i < numberMaxListScore; i++) //save the best score
        {
            pscores.Add(PlayerPrefs.GetInt("MyScore" + i.ToString(), 0));
        }
        pscores.Sort();     //low to high
        if (finalScore > pscores[0])
        {
            pscores[0] = finalScore;    //el mas bajo se reemplaza

            //save new best score
            pscores.Sort();     //low to high
            for (int i = 0; i < numberMaxListScore; i++) //save the best score
            {
                PlayerPrefs.SetInt("MyScore" + i.ToString(), pscores[i]);
            }
        }
        // Reversed to high-to-low for display, with a blank line after each entry.
        pscores.Reverse();      //high to low to print
        for (int i = 0; i < numberMaxListScore; i++) //save the best score
        {
            numberListLocal += (i + 1).ToString() + "\n\n";
            scoreListLocal += pscores[i].ToString() + "\n\n";
        }
        errormsgLocal = "";
        updateScore = true;
    }

    private void showGUIScores()
    {
        if (selectionList == 0)
        {
            // lastscore above 0 means no prompt appears until the global list has loaded. The
            // score must beat that last entry, and UIAbout.unlocked or a positive koins count is
            // also required.
            if(!posted && finalScore > 0 && finalScore>lastscore && lastscore>0 && (UIAbout.unlocked || UIAbout.koins > 0))  //Personal score!!
            {
                HelperUI.TextControl(textScoreTitle, LanguageManager.GetText("Your Score") + " " + finalScore.ToString(),
                TextAnchor.MiddleCenter, false);
            }
            else //normal lista
            {
                HelperUI.TextControl(textScoreTitle, LanguageManager.GetText("Top100Scores"), TextAnchor.MiddleCenter, false);
                HelperUI.TextControl(textListOrderGlobal, numberlist, TextAnchor.MiddleLeft, true);
                HelperUI.TextControl(textListPlayerNameGlobal, playerlist, TextAnchor.MiddleLeft, false);
                HelperUI.TextControl(textListScoreGlobal, scoreList, TextAnchor.MiddleLeft, true);
            }
        }
        else
        {
            HelperUI.TextControl(textScoreTitle, LanguageManager.GetText("Top10Scores"), TextAnchor.MiddleCenter, false);
            HelperUI.TextControl(textListOrderLocal, numberListLocal, TextAnchor.MiddleLeft, true);
            HelperUI.TextControl(textListScoreLocal, scoreListLocal, TextAnchor.MiddleLeft, true);
        }

        // The prompt replaces both list panels and returns early, skipping the panel switch below.
        if (!posted && finalScore > 0 && finalScore > lastscore && lastscore>0)  //Personal score!!
        {
            if (UIAbout.unlocked || UIAbout.koins > 0) //felicitaciones
            {
                panelListScoreGlobal.gameObject.SetActive(false);
                panelListScoreLocal.gameObject.SetActive(false);
                panelRegisterScore.gameObject.SetActive(true);

                HelperUI.TextControl(textScoreEnterName, LanguageManager.GetText("ScoresEnterName"), TextAnchor.MiddleCenter, false);
                HelperUI.ButtonControl(buttonPost.GetComponent<Button>(), LanguageManager.GetText("Post"), TextAnchor.MiddleCenter, false);
                HelperUI.ButtonControl(buttonRegister.GetComponent<Button>(), LanguageManager.GetText("Register"), TextAnchor.MiddleCenter, false);
                return;
            }
        }

        // Otherwise only the selected list panel is shown and the register panel is hidden.
        if (selectionList == 0)
        {
            panelListScoreGlobal.gameObject.SetActive(true);
            panelListScoreLocal.gameObject.SetActive(false);
        }
        else
        {
            panelListScoreGlobal.gameObject.SetActive(false);
            panelListScoreLocal.gameObject.SetActive(true);
        }
        panelRegisterScore.gameObject.SetActive(false);
    }
}
