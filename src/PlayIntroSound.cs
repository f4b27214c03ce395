/*
 * Runs the startup scene: it plays the intro sound, loads saved settings and any saved board from
 * PlayerPrefs into static fields of other classes, works out whether the game is unlocked for the
 * chosen store, and then loads the Game scene. Awake sets UIAbout's store flags, Start resets the
 * version values and launches the InitializeGame coroutine, and Update waits for that coroutine to
 * raise allchecks before it switches scenes. The stored email and key pick which server check
 * runs: subscription, pay-per-play coins or a plain game key. Each check compares the server reply
 * with this device's identifiers.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Networking;
using Steamworks;

public class PlayIntroSound : MonoBehaviour
{
    [Header("Controls interface")]
    public Text textMessage;
    public GameObject buttonDownload;
    [Header("Parameters")]
    public AppStore appStore;
    /// <summary>
    /// Text that UpdateInterface shows each frame, where an empty string hides the label. Later
    /// checks in InitializeGame overwrite earlier messages, so the last one set wins.
    /// </summary>
    string messageString = "";
    /// <summary>
    /// Email and key read from PlayerPrefs in InitializeGame. An email of six characters or fewer
    /// skips every online check and the offline key check in Update.
    /// </summary>
    public static string theemail = "";
    public static string thecode = "";
    /// <summary>
    /// Copied into publishedversion at startup; for the default store the server text may replace
    /// publishedversion afterwards.
    /// </summary>
    public static string gameversion = "7.1.2.0";
    /// <summary>
    /// Set in Start and compared with publmayorversion in UpdateInterface to decide whether the
    /// download button appears.
    /// </summary>
    public static string mayorversion;
    public static string publishedversion;
    public static string publmayorversion;
    public static bool mobile = false;
    /// <summary>
    /// Used as the salt for the plain key check in generatePassword and sent as the Game form
    /// field; gameNameURL builds the version file paths.
    /// </summary>
    public static string gameNameKEY = "MacJong";
    public static string gameNameURL = "MacJong";
    public static string gameNameZIP = "MacJong";
    /// <summary>
    /// Becomes true once unlock checking is done. Update needs it before the normal scene change,
    /// though the 15-second exit ignores it.
    /// </summary>
    public static bool allchecks;
    /// <summary>
    /// Last server reply, shared by every branch of InitializeGame. After parsing it holds only the
    /// identifier field, or "Error" when a request failed.
    /// </summary>
    string theresult;
    /// <summary>
    /// One-shot flag raised at the end of InitializeGame, so UpdateInterface settles the download
    /// button exactly once.
    /// </summary>
    bool checkDownload;
    public IAPCheckout iapCheckout;

    /// <summary>
    /// Runs before Start, so UIAbout.unibill is ready when InitializeGame reads it to decide
    /// whether to show the key message. unibill is true for every store except the default value,
    /// Oculus, Steam and Unlocked.
    /// </summary>
    void Awake()
    {
        if (appStore != default(AppStore) && appStore != AppStore.Oculus && appStore != AppStore.Steam && appStore != AppStore.Unlocked)
        {
            UIAbout.unibill = true;
        }
        else
        {
            UIAbout.unibill = false;
        }
        UIAbout.appStore = appStore;
    }
    void Start()
    {
        // Android and iOS count as mobile, which later skips the MacFinder lookup.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            mobile = true;
        }
        gameversion = "7.1.2.0";
        mayorversion = "21";
        allchecks = false;
        // StartCoroutine runs InitializeGame synchronously up to its first yield. Settings are
        // therefore loaded before InitInterface hides the message and download controls.
        StartCoroutine(InitializeGame());
        InitInterface();
        // Only these four stores turn on the in-app checkout component.
        if (appStore == AppStore.MacAppStore || appStore == AppStore.iOSAppStore || appStore == AppStore.Amazon || appStore == AppStore.WindowsStore)
        {
            iapCheckout.enabled = true;
        }
    }

    IEnumerator InitializeGame()
    {
        // The clip only starts if it is not already playing; Update treats the end of this clip as
        // one condition for leaving the scene.
        if (!gameObject.GetComponent<AudioSource>().isPlaying)
        {
            gameObject.GetComponent<AudioSource>().Play();
        }
        // Published values start equal to the local ones, so UpdateInterface sees no version
        // difference when no server reply replaces them.
        publishedversion = gameversion;
        publmayorversion = mayorversion;

        UIAbout.coincharged = false;
        theemail = "";
        thecode = "";
        UISettings.volumeFX = PlayerPrefs.GetFloat("VolumeFX", 1.0f);
        UISettings.volumeBG = PlayerPrefs.GetFloat("VolumeBG", 0.5f);
        UISettings.selectionLevel = PlayerPrefs.GetInt("Level", 0);
        UISettings.showInstructions = PlayerPrefs.GetInt("ShowInstructions", 1) == 1;
        UISettings.relaxMode = PlayerPrefs.GetInt("RelaxMode", 0) == 1;
        UISettings.username = PlayerPrefs.GetString("Username", "");
        UISettings.fasterRender = PlayerPrefs.GetInt("FasterRender", 0) == 1;
        UISettings.showTable = PlayerPrefs.GetInt("ShowTable", 1) == 1;

        UISettings.initialAnimation = PlayerPrefs.GetInt("Animate", 1) == 1;
        UISettings.selectionSet = PlayerPrefs.GetInt("TileSet", 2);
        // The run counter is read, increased and written back straight away, so each launch adds
        // one even if later steps fail.
        Analytiks.runs = PlayerPrefs.GetInt("Runs", 0);
        Analytiks.runs++;
        PlayerPrefs.SetInt("Runs", Analytiks.runs);
        Analytiks.totalsessions = PlayerPrefs.GetInt("TotalSessions", 0);
        // defl keeps the last index in LanguageManager.langNames whose name equals the system
        // language's enum name, or 0 if none match, and a saved Language preference overrides it.
        // For example, with the system language French and "French" at index 3, defl is 3.
        int defl = 0;
        SystemLanguage idioma = Application.systemLanguage;
        string langact = idioma.ToString();
        for (int k = 0; k < LanguageManager.langNames.Length; k++) {
            if (LanguageManager.langNames[k] == langact) {
                defl = k;
                }
            }
        UISettings.defaultLanguage = PlayerPrefs.GetInt("Language", defl);
        string langlist="Arabic,1\nChinese,1\nEnglish,1\nFrench,1\nGerman,1\nHindi,1\nItalian,1\nJapanese,1\nKorean,1\nPortuguese,1\nRussian,1\nSpanish,1";
        UISettings.langsVersions = PlayerPrefs.GetString("LangVersions",langlist);
        // A saved list shorter than 50 characters is replaced by the built-in list.
        if (UISettings.langsVersions.Length<50){
            UISettings.langsVersions = langlist;
        }
        if (UISettings.langsVersions == null){
            UISettings.langsVersions = langlist;
        }

        // These store blocks yield one frame but do not leave the coroutine. The email and key
        // checks below still run and can change UIAbout.unlocked afterwards.
        if (appStore == AppStore.Unlocked)
        {
            UIAbout.unlocked = true;
            allchecks = true;
            yield return null;
        }
        if (appStore == AppStore.Steam)
        {
            bool steamInitialized = SteamAPI.Init();
            yield return null;
            yield return null;
            // On success, unlocked follows BIsSubscribedApp for the given app id; if SteamAPI.Init
            // failed, the game stays locked.
            if (steamInitialized)
            {
                Debug.Log("Steam API Initialized");
                uint steamAppId = 0u; // Steam app id placeholder
                UIAbout.unlocked = SteamApps.BIsSubscribedApp(new AppId_t(steamAppId));
            }
            else
            {
                Debug.Log("Steam API not Initialized");
                UIAbout.unlocked = false;
            }
            allchecks = true;
            yield return null;
        }
        if (appStore == AppStore.Oculus)
        {
            UIAbout.unlocked = true;
            allchecks = true;
            yield return null;
        }

        theemail = PlayerPrefs.GetString("Email", "");
        thecode = PlayerPrefs.GetString("KeyCode", "");
        UINavigation.timer = PlayerPrefs.GetFloat("Time", 0);
        CreateTiles.movescounter = PlayerPrefs.GetInt("BoardHeight", 0);
        string xGame1 = PlayerPrefs.GetString("xGame1", "");
        string xGame2 = PlayerPrefs.GetString("xGame2", "");
        // A fresh game is started when there is no saved board, the value is "0", or the board
        // string begins with "0,,". The timer, move counter and undo counter are then reset.
        if (xGame1 == "" || xGame1 == "0" || (xGame1.Substring(0, 3) == "0,,"))
        {
            UISettings.startNewGame = true;
            UINavigation.timer =0;
            CreateTiles.movescounter = 0;
            CreateTiles.undoMove = 0;
        }
        else
        {
            int i;
            int j;
            int k;

            UISettings.startNewGame = false;
            UIAbout.coincharged = false;
            CreateTiles.checkgame = false;
            // Difficulty levels 0, 1 and 2 give tilerange 3, 4 and 5; any other level keeps 3.
            CreateTiles.maxfloors = 12;
            CreateTiles.tilerange = 3;
            if (UISettings.selectionLevel == 0)
            {
                CreateTiles.tilerange = 3;
            }
            if (UISettings.selectionLevel == 1)
            {
                CreateTiles.tilerange = 4;
            }
            if (UISettings.selectionLevel == 2)
            {
                CreateTiles.tilerange = 5;
            }
            CreateTiles.match = false;
            // Boards are 20 by 10 cells with maxfloors layers. NumsArray takes tile values from
            // xGame1 and ActiveArray takes flags from xGame2.
            CreateTiles.NumsArray = new int[20][][];
            CreateTiles.ActiveArray = new int[20][][];
            for (i = 0; i < 20; i++)
            {
                CreateTiles.ActiveArray[i] = new int[10][];
                CreateTiles.NumsArray[i] = new int[10][];
                for (j = 0; j < 10; j++)
                {
                    CreateTiles.ActiveArray[i][j] = new int[CreateTiles.maxfloors];
                    CreateTiles.NumsArray[i][j] = new int[CreateTiles.maxfloors];
                }
            }
            // Both saved strings are comma lists in the same order and need at least 20*10*12 =
            // 2400 numbers each; a shorter list or non-numeric item throws in int.Parse.
            string[] words = xGame1.Split(',');
            string[] acwords = xGame2.Split(',');
            int t = 0;
            // The layer is the outer loop, so t = k*200 + i*10 + j. For example, cell i=1, j=2 on
            // layer 0 reads item 12, and cell i=0, j=0 on layer 1 reads item 200.
            for (k = 0; k < CreateTiles.maxfloors; k++)
            {
                for (i = 0; i < 20; i++)
                {
                    for (j = 0; j < 10; j++)
                    {
                        CreateTiles.NumsArray[i][j][k] = int.Parse(words[t]);
                        CreateTiles.ActiveArray[i][j][k] = int.Parse(acwords[t]);
                        t++;
                    }
                }
            }
            CreateTiles.undoMove = PlayerPrefs.GetInt("UndoMove", 0);
            UISettings.tilesToScore = PlayerPrefs.GetInt("xx", 0) + 1234567890;
        }

        // WaitForSeconds counts scaled time, so waiting 1*timeScale seconds takes about one real
        // second; with timeScale 2 it waits 2 scaled seconds.
        yield return new WaitForSeconds(1f * Time.timeScale);

        // Shared by the subscription and pay-per-play requests, which send only id and Key.
        WWWForm form = new WWWForm();
        form.AddField("id", "null");
        form.AddField("Key", thecode);
        // The key is tried against generatePassword with three salts in turn: "Subscription", then
        // "PayPerPlay", then gameNameKEY.
        if (theemail.Length > 6)
        {
            string codedemail = UIAbout.generatePassword(theemail, "Subscription");
            string leaderboarddate = "";   
            string leaderboardname = "";
            string[] macaddress;
            // macaddress lists the identifiers a server reply may match. On mobile, and on
            // desktops whose version number read below is above 11, it holds one null entry, so
            // only deviceUniqueIdentifier can match.
            if (mobile)
            {
                macaddress = new string[1];
            }
            else {
                // Two characters are read from operatingSystem at index 9, or at index 8 on
                // Windows. "Mac OS X 13.2.1" yields "13", which skips MacFinder, while "Windows 11
                // ..." yields "11" and calls it.
                int first = 9;
                if (Application.platform == RuntimePlatform.WindowsPlayer) {
                    first = 8;
                }
                if (int.Parse(SystemInfo.operatingSystem.Substring(first,2)) > 11){
                    macaddress = new string[1];
                 }
                 else{
                    macaddress = MacFinder.GetMacAddress();
                 }
            }
            if (codedemail == thecode)
            { 
                using (UnityWebRequest www = UnityWebRequest.Post(UIAbout.thesaddress, form))
                { 
                    yield return www.SendWebRequest();
                    if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
                    {
                        theresult = "Error";
                    }
                    else
                    {
                        theresult = www.downloadHandler.text;
                        Debug.Log("Susbscription: " + theresult);
                        if (theresult != null)
                        {
                            if (theresult != "")
                            {
                                // Example: "<br>ID1>D>VALID" becomes ">ID1>D>VALID", which splits
                                // into "", "ID1", "D", "VALID". That gives identifier ID1, date
                                // field D and status VALID.
                                theresult = theresult.Replace("<br", "");
                                string[] subwords = theresult.Split(">"[0]);
                                theresult = subwords[1];
                                leaderboarddate = subwords[2];
                                leaderboardname = subwords[3];
                            }
                        }
                    } 
                }
                // A second request, after a pause of about two real seconds, runs only when
                // theresult is still null after the first.
                if (theresult == null)
                {
                    using (UnityWebRequest www = UnityWebRequest.Post(UIAbout.thesaddress, form))
                        { 
                            yield return new WaitForSeconds(2f * Time.timeScale);
                            yield return www.SendWebRequest();
                            if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
                            {
                                theresult = "Error";
                            }
                            else
                            {
                                theresult = www.downloadHandler.text;
                                if (theresult != null)
                                {
                                    if (theresult != "")
                                    {
                                        theresult = theresult.Replace("<br", "");
                                        string[] subwords = theresult.Split(">"[0]);
                                        theresult = subwords[1];
                                        leaderboarddate = subwords[2];
                                        leaderboardname = subwords[3];
                                    }
                                }
                            } 
                        }
                    }
                // An empty reply shows IntroNotRegistered, and a failed request shows
                // IntroValidate.
                if (theresult == "")
                {
                    messageString = LanguageManager.GetText("IntroNotRegistered");
                }
                if (theresult == "Error")
                {
                    messageString = LanguageManager.GetText("IntroValidate");
                }

                // A reply naming this device unlocks only with status VALID, storing the second
                // field as UIAbout.expiration. Status EXPIRED only sets the message.
                if (Containss(macaddress, theresult.ToUpper()) || theresult == SystemInfo.deviceUniqueIdentifier)
                {
                    if (leaderboardname == "EXPIRED")
                    {
                        messageString = LanguageManager.GetText("IntroExpired");
                    }
                }
                if (Containss(macaddress, theresult.ToUpper()) || theresult == SystemInfo.deviceUniqueIdentifier)
                {
                    if (leaderboardname == "VALID")
                    {
                        UIAbout.unlocked = true;
                        UIAbout.expiration = leaderboarddate;
                    }
                }
                // Any other non-empty identifier except "Unassigned" does not match this device,
                // so IntroComputer is shown and nothing is unlocked.
                if (theresult != null && theresult != "Error" && !Containss(macaddress, theresult.ToUpper()) && theresult != SystemInfo.deviceUniqueIdentifier && theresult != "" && theresult != "Unassigned")
                {
                    messageString = LanguageManager.GetText("IntroComputer");
                }
                Debug.Log("Subscription Unlocked: " + UIAbout.unlocked.ToString());
            }
            else 
            {
                // Coins start at zero, so a failed or non-matching check leaves the player without
                // coins.
                UIAbout.koins = 0;
                string codedemail2 = UIAbout.generatePassword(theemail, "PayPerPlay");
                int leaderboardscore = 0;
                if (codedemail2 == thecode)
                {
                        using (UnityWebRequest www = UnityWebRequest.Post(UIAbout.thepaddress, form))
                        { 
                            yield return www.SendWebRequest();
                            if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
                            {
                                theresult = "Error";
                            }
                            else
                            {
                                theresult = www.downloadHandler.text;
                                Debug.Log("Koins: " + theresult);
                                if (theresult != null)
                                {
                                    if (theresult != "")
                                    {
                                        theresult = theresult.Replace("<br", "");
                                        string[] subwords = theresult.Split(">"[0]);
                                        theresult = subwords[1];
                                        // Pay-per-play replies carry the coin count in the third
                                        // field, for example ">ID1>5" gives 5 coins.
                                        leaderboardscore = int.Parse(subwords[2]);
                                    }
                                }
                            } 
                        }
                        if (theresult == null)
                        {
                            using (UnityWebRequest www = UnityWebRequest.Post(UIAbout.thepaddress, form))
                            { 
                                yield return new WaitForSeconds(2f * Time.timeScale);
                                yield return www.SendWebRequest();
                                if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
                                {
                                    theresult = "Error";
                                }
                                else
                                {
                                    theresult = www.downloadHandler.text;
                                    if (theresult != null)
                                    {
                                        if (theresult != "")
                                        {
                                            theresult = theresult.Replace("<br", "");
                                            string[] subwords = theresult.Split(">"[0]);
                                            theresult = subwords[1];
                                            leaderboardscore = int.Parse(subwords[2]);
                                        }
                                    }
                                } 
                            }
                        }
                        if (theresult == "")
                        {
                            messageString = LanguageManager.GetText("IntroNotRegistered");
                        }
                        if (theresult == "Error")
                        {
                            messageString = LanguageManager.GetText("IntroValidate");
                        }

                        // A matching identifier grants the coin count. A count below 1 sets koins
                        // to 0 and shows IntroCoinsFinished.
                        if (Containss(macaddress, theresult.ToUpper()) || theresult == SystemInfo.deviceUniqueIdentifier)
                        {
                            UIAbout.koins = leaderboardscore;
                            if(leaderboardscore < 1)
                            {
                                messageString = LanguageManager.GetText("IntroCoinsFinished");
                                UIAbout.koins = 0;
                            }
                        }
                        if (theresult != null && theresult != "Error" && !Containss(macaddress, theresult.ToUpper()) && theresult != SystemInfo.deviceUniqueIdentifier && theresult != "" && theresult != "Unassigned")
                        {
                            messageString = LanguageManager.GetText("IntroComputer");
                        }
                        Debug.Log("Koins Unlocked: " + UIAbout.koins.ToString());

                }
                else
                {
                    // Neither paid key matched, so the key must equal generatePassword(email,
                    // gameNameKEY); otherwise the game stays locked. Only stores without unibill
                    // show IntroEmailKeyCode.
                    if (UIAbout.generatePassword(theemail, gameNameKEY) != thecode)
                    {
                        UIAbout.unlocked = false;
                        if(UIAbout.unibill == false)   
                            messageString = LanguageManager.GetText("IntroEmailKeyCode");
                    }
                    else
                    {
                        // This request also sends the Game field and its reply is not split.
                        WWWForm form2 = new WWWForm();
                                form2.AddField("id", "null");
                                form2.AddField("Game", gameNameKEY);
                                form2.AddField("Key", thecode);
                        using (UnityWebRequest www = UnityWebRequest.Post(UIAbout.themaddress, form2))
                        { 
                            yield return www.SendWebRequest();
                            if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
                            {
                                theresult = "Error";
                            }
                            else
                            {
                                theresult = www.downloadHandler.text;
                                Debug.Log("Susbscription: " + theresult);
                            }
                        }
                        if (theresult == null)
                        {
                            using (UnityWebRequest www = UnityWebRequest.Post(UIAbout.themaddress, form2))
                            { 
                                yield return www.SendWebRequest();
                                if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
                                {
                                    theresult = "Error";
                                }
                                else
                                {
                                    theresult = www.downloadHandler.text;
                                }
                            }
                        }
                        // Here an empty reply locks and "Error" unlocks. A reply equal to a local
                        // identifier unlocks, and any other text except "Unassigned" locks and
                        // shows IntroComputer.
                        if (theresult == "")
                        {
                            messageString = LanguageManager.GetText("IntroNotRegistered");
                            UIAbout.unlocked = false;
                        }
                        if (theresult == "Error")
                        {
                            UIAbout.unlocked = true;
                        }
                        if (Containss(macaddress, theresult.ToUpper()) || theresult == SystemInfo.deviceUniqueIdentifier)
                        {
                            UIAbout.unlocked = true;
                        }
                        if (theresult != null && theresult != "Error" && !Containss(macaddress, theresult.ToUpper()) && theresult != SystemInfo.deviceUniqueIdentifier && theresult != "" && theresult != "Unassigned")
                        {
                            messageString = LanguageManager.GetText("IntroComputer");
                            UIAbout.unlocked = false;
                        }
                    }
                }
            }
        }
        // Only the default store asks the server for version files. A failed request keeps the
        // local values set earlier.
        if (appStore == default(AppStore)) {
            using (UnityWebRequest www2 = UnityWebRequest.Get("https://www.quabetix.com/" + gameNameURL + "/downloads/version.txt"))
            { 
            yield return www2.SendWebRequest();                
            if (www2.result != UnityWebRequest.Result.ConnectionError && www2.result != UnityWebRequest.Result.ProtocolError) 
            {
                publishedversion = www2.downloadHandler.text;
            }
            }
            using (UnityWebRequest www3 = UnityWebRequest.Get("https://www.quabetix.com/" + gameNameURL + "/downloads/mayorversion.txt"))
            { 
            yield return www3.SendWebRequest();                
            if (www3.result != UnityWebRequest.Result.ConnectionError && www3.result != UnityWebRequest.Result.ProtocolError) 
            {
                publmayorversion = www3.downloadHandler.text;
            }
            }
        }
        // Set last, so the normal exit in Update waits for every network step above and the
        // download button is decided only after the version files.
        allchecks = true;
        checkDownload = true;
    }

    /// <summary>
    /// The normal exit needs the intro clip finished, allchecks, LanguageManager.allDone and
    /// Time.time above 7*timeScale. Time.time is scaled and counts from application start, so with
    /// timeScale 1 this means after 7 seconds.
    /// </summary>
    void Update()
    {
        if (!gameObject.GetComponent<AudioSource>().isPlaying && allchecks && LanguageManager.allDone && Time.time > 7f * Time.timeScale)
        {
            SceneManager.LoadScene("Game");
        }
        // Fallback exit after 15*timeScale seconds, whatever the checks say. If still locked, a
        // key matching generatePassword(email, gameNameKEY) unlocks it without the server before
        // loading.
        if (Time.time > 15f * Time.timeScale) {
            if (!UIAbout.unlocked)
            {
                if (theemail.Length > 6)
                {
                    if (UIAbout.generatePassword(theemail, gameNameKEY) == thecode)
                    {
                        UIAbout.unlocked = true;
                    }
                }
            }
            SceneManager.LoadScene("Game");
        }
        UpdateInterface();
    }

    public void InitInterface()
    {
        textMessage.gameObject.SetActive(false);
        buttonDownload.gameObject.SetActive(false);
    }
    /// <summary>
    /// Called every frame from Update; the message label follows messageString, while the button is
    /// settled only on the frame checkDownload is set.
    /// </summary>
    public void UpdateInterface()
    {
        if (!string.IsNullOrEmpty(messageString))
        {
            textMessage.text = messageString;
            textMessage.gameObject.SetActive(true);
        }
        else
        {
            textMessage.gameObject.SetActive(false);
        }
        if (checkDownload) {
            // The button appears only for the default store when the server's mayorversion text
            // differs exactly from the local "21".
            if (appStore == default(AppStore) && publmayorversion != mayorversion)
            {   
            buttonDownload.GetComponentInChildren<Text>().text = LanguageManager.GetText("Download New Version");
            buttonDownload.gameObject.SetActive(true);
            }
            else
            {
                buttonDownload.gameObject.SetActive(false);
            }
            checkDownload = false;
        }

    }
    /// <summary>
    /// Opens the download for the running desktop platform or the Android package; other platforms
    /// do nothing.
    /// </summary>
    public void OnClickButtonDownload()
    {
                Debug.Log("Donwload...");
                if (Application.platform == RuntimePlatform.OSXPlayer)
                {
                    Application.OpenURL("https://www.quabetix.com/MacJong/downloads/MacOSX/MacJong.zip");  
                }
                if (Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    Application.OpenURL("https://www.quabetix.com/MacJong/downloads/Windows/MacJong.zip");  
                }
                if (Application.platform == RuntimePlatform.LinuxPlayer)
                    {
                    Application.OpenURL("https://www.quabetix.com/MacJong/downloads/Linux/MacJong.zip");  
                    }
                if (Application.platform == RuntimePlatform.Android)
                    {
                    Application.OpenURL("https://www.quabetix.com/MacJong/downloads/Android/MahJong.apk");  
                    }
    }
    

    /// <summary>
    /// Linear scan that returns true if any entry equals palabra; an empty array gives false, and a
    /// null entry matches only a null word.
    /// </summary>
    private bool Containss(string[] arreglo, string palabra)
    {
        bool valor = false;
        for (int i = 0; i < arreglo.Length; i++)
        {
            if (arreglo[i] == palabra)
            {
                valor = true;
            }
        }
        return valor;
    }
}
