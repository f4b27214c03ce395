/*
 * Records gameplay analytics by posting device details once and each logged event to web
 * endpoints, keeping events that fail to send in a local pipe-separated file. Start picks a
 * per-platform log folder into logspath and separator, reads the run count, then starts the device
 * report and a "Start Game" event. LogEvent relies on those static fields being set by Start
 * first. A device report is marked done in PlayerPrefs only after a post that did not fail.
 * LogEvent sends single events while no backlog file exists, and switches to uploading the whole
 * file as a batch once one does.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class Analytiks : MonoBehaviour
{
	public static bool uploadOk=false;

    public static int session=1;
    public static int totalsessions;
    public static string gameName="MahJong";
    /// <summary>
    /// Loaded from the PlayerPrefs key "Runs" in Start; this class only reads it.
    /// </summary>
    public static int runs;
    /// <summary>
    /// Both logDate and timeZone are overwritten at the start of every LogEvent call before they
    /// are used.
    /// </summary>
    public static string logDate;
    public static string timeZone;
    /// <summary>
    /// Set in Start and joined with separator by LogEvent to build the backlog file path, so Start
    /// must run before any event is logged.
    /// </summary>
    public static string logspath;
    public static string separator;
    /// <summary>
    /// Each platform branch sets logspath and creates the folder if needed; platforms not listed
    /// here leave logspath unset.
    /// </summary>
    void Start()
    {
        separator="/";
        if(Application.platform == RuntimePlatform.OSXEditor)
        {
	        logspath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/" + gameName + "/Logs";
            if (!Directory.Exists(logspath)) Directory.CreateDirectory(logspath);
        }
        if(Application.platform == RuntimePlatform.OSXPlayer)
        {
	        logspath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/" + gameName + "/Logs";
            if (!Directory.Exists(logspath)) Directory.CreateDirectory(logspath);
        }
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
	        logspath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Library/Caches") + "/" + gameName + "/Logs";
            if (!Directory.Exists(logspath)) Directory.CreateDirectory(logspath);
        }
        if(Application.platform == RuntimePlatform.Android)
        {
            logspath = Application.persistentDataPath + "/Logs";
            if (!Directory.Exists(logspath)) Directory.CreateDirectory(logspath);
        }
        if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
			// Converts the data path to backslashes, e.g. "C:/Game/Game_Data" becomes
			// "C:\Game\Game_Data\Logs"; CreateDirectory does nothing if the folder already exists.
			logspath = Application.dataPath.Replace(@"/", @"\") + @"\Logs";
            separator=@"\";
            Directory.CreateDirectory(logspath);
        }
        if(Application.platform == RuntimePlatform.LinuxPlayer)
        {
	        logspath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/" + gameName + "/Logs";
            if (!Directory.Exists(logspath)) Directory.CreateDirectory(logspath);
        }
        // Defaults to 0 when the key has never been saved.
        runs = PlayerPrefs.GetInt("Runs",0);
        // Both coroutines run on this component, so destroying it stops them.
        StartCoroutine(LogEvent("Start Game"));
        StartCoroutine(reportDevice());
    }
    
    /// <summary>
    /// Does nothing once the "AnalytiksDeviceReported" flag is 1, so the device is reported at most
    /// once per successful send; capability booleans go to the server as the strings "TRUE" or
    /// "FALSE".
    /// </summary>
    static IEnumerator reportDevice()
    {
        if(PlayerPrefs.GetInt("AnalytiksDeviceReported",0) == 0)
        {
            string accelerometer="FALSE";
            if (SystemInfo.supportsAccelerometer) accelerometer="TRUE";
            string gyroscope="FALSE";
            if (SystemInfo.supportsGyroscope) gyroscope="TRUE";
            string locationservice="FALSE";
            if (SystemInfo.supportsLocationService) locationservice="TRUE";
            string imageeffects="FALSE";
            if (SystemInfo.supportsImageEffects) imageeffects="TRUE";
            string shadows="FALSE";
            if (SystemInfo.supportsShadows) shadows="TRUE";
        
            string url;
            url="https://www.baknogames.example/analytics/adddevice.php";
            // The MD5 of the device identifier plus a fixed suffix is sent alongside the raw
            // identifier.
            string hashSource=SystemInfo.deviceUniqueIdentifier + "HASH_SALT_PLACEHOLDER";
            string hash = Md5.Md5Sum(hashSource);
            // Formats the UTC offset to 8 characters, or 9 with a sign: "02:00:00" pads to
            // "02:00:00.", and the trailing dot is then trimmed; "-05:00:00" is already 9
            // characters and stays unchanged.
            string timezone=System.TimeZoneInfo.Local.GetUtcOffset(System.DateTime.Now).ToString().PadRight(9, '.').Substring(0,9);
            if(timezone[8].ToString()==".") timezone=timezone.Substring(0,8);
            WWWForm form = new WWWForm();
            form.AddField("uniqueid", SystemInfo.deviceUniqueIdentifier);
            form.AddField("devicemodel", SystemInfo.deviceModel);
            form.AddField("systemmemorysize", SystemInfo.systemMemorySize);
            form.AddField("graphicsdevicename", SystemInfo.graphicsDeviceName);
            form.AddField("graphicsmemorysize", SystemInfo.graphicsMemorySize);
            form.AddField("graphicsshaderlevel", SystemInfo.graphicsShaderLevel);
            form.AddField("maxtexturesize", SystemInfo.maxTextureSize);
            form.AddField("processorcount",SystemInfo.processorCount);
            form.AddField("processortype", SystemInfo.processorType);
            form.AddField("accelerometer",accelerometer);
            form.AddField("gyroscope",gyroscope);
            form.AddField("locationservice",locationservice);
            form.AddField("imageeffects",imageeffects);
            form.AddField("shadows",shadows);
            form.AddField("timezone", timezone);
            form.AddField("hash", hash);
            UnityWebRequest deviceLogPost = UnityWebRequest.Post(url, form);
            yield return deviceLogPost.SendWebRequest();
            // Only connection and protocol errors count as failure; any other result sets the
            // flag, so the report is not repeated.
            if (!(deviceLogPost.result == UnityWebRequest.Result.ConnectionError || deviceLogPost.result == UnityWebRequest.Result.ProtocolError))
            {
                PlayerPrefs.SetInt("AnalytiksDeviceReported",1);
            }
            // Disposed by hand because this request is not in a using block.
            deviceLogPost.Dispose();
        }
    }

    /// <summary>
    /// Takes one of two paths depending on whether the backlog file exists. Each record has the
    /// same fields in the same order, joined and ended by '|'.
    /// </summary>
    public static IEnumerator LogEvent(string ev)
    {
        string scene = SceneManager.GetActiveScene().name;
        string addeventUrl="https://www.baknogames.example/analytics/addevent.php";
        string filename=logspath+separator+"EventAnalytics.txt";
        string theplatform = "Unknown";
        string hashSource=SystemInfo.deviceUniqueIdentifier + "HASH_SALT_PLACEHOLDER";
        string hash = Md5.Md5Sum(hashSource);
        string outputString="";
        string addbatchUrl="https://www.baknogames.example/analytics/addbatch.php";
        string textToLog="";
        // Platforms not matched here, such as the Windows editor, are reported as "Unknown".
        if(Application.platform == RuntimePlatform.OSXEditor) theplatform="Mac OSX Editor";
        if(Application.platform == RuntimePlatform.OSXPlayer) theplatform="Mac OSX";
        if(Application.platform == RuntimePlatform.WindowsPlayer) theplatform="Windows";
        if(Application.platform == RuntimePlatform.LinuxPlayer) theplatform="Linux";
        if(Application.platform == RuntimePlatform.IPhonePlayer) theplatform="iOS";
        if(Application.platform == RuntimePlatform.Android) theplatform="Android";
        // Invariant culture prints month/day/year followed by 24-hour time, so Substring(0,10)
        // gives the date and Substring(11,8) gives hh:mm:ss.
        logDate = System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture);
        timeZone=System.TimeZoneInfo.Local.GetUtcOffset(System.DateTime.Now).ToString().PadRight(9, '.').Substring(0,9);
        if(timeZone[8].ToString()==".") timeZone=timeZone.Substring(0,8);
        // With no backlog, the event is posted on its own; the file is created only when that post
        // fails, and it then holds this record as its first line.
        if (!File.Exists(filename))
        {
            WWWForm form = new WWWForm();
            form.AddField("game",gameName);
            form.AddField("platform",theplatform);
            form.AddField("version",PlayIntroSound.gameversion);
            form.AddField("date",logDate.Substring(0,10));
            form.AddField("time",logDate.Substring(11,8));
            form.AddField("tinmezone",timeZone);
            form.AddField("scene",scene);
            form.AddField("event",ev);
            form.AddField("run",runs);
            form.AddField("session",session);
            form.AddField("totalsessions",totalsessions);
            form.AddField("osversion",SystemInfo.operatingSystem);
            form.AddField("language",LanguageManager.langNames[UISettings.defaultLanguage]);
            form.AddField("devicetype",SystemInfo.deviceType.ToString());
            form.AddField("uniqueid",SystemInfo.deviceUniqueIdentifier);
            string store =UIAbout.appStore.ToString();
            form.AddField("store",store);
            form.AddField("hash", hash);
            using (UnityWebRequest logPost = UnityWebRequest.Post(addeventUrl, form))
            {
                yield return logPost.SendWebRequest();
                if(logPost.result == UnityWebRequest.Result.ConnectionError || logPost.result == UnityWebRequest.Result.ProtocolError)
                {
                    outputString=gameName+"|"+theplatform+"|"+PlayIntroSound.gameversion+"|"+logDate.Substring(0,10)+"|"+logDate.Substring(11,8)+"|"+timeZone+"|"+scene+"|"+ev+"|"+runs.ToString()+"|"+session.ToString()+"|"+totalsessions.ToString()+"|"+SystemInfo.operatingSystem+"|"+LanguageManager.langNames[UISettings.defaultLanguage]+"|"+SystemInfo.deviceType.ToString()+"|"+SystemInfo.deviceUniqueIdentifier+"|"+UIAbout.appStore.ToString()+"|";
                    File.WriteAllText(filename,outputString);
                }
            }
        }
        else
        {
            // With a backlog, the new record is appended on a new line and the whole text is
            // posted as one batch. The file is deleted only if the post succeeds, so unsent events
            // keep building up across calls.
            StreamReader streamReader = new StreamReader(filename);
            textToLog=streamReader.ReadToEnd();
            streamReader.Close();
            // The file is deleted and then written again with the combined text.
            File.Delete(filename);
            outputString=textToLog+"\n"+gameName+"|"+theplatform+"|"+PlayIntroSound.gameversion+"|"+logDate.Substring(0,10)+"|"+logDate.Substring(11,8)+"|"+timeZone+"|"+scene+"|"+ev+"|"+runs.ToString()+"|"+session.ToString()+"|"+totalsessions.ToString()+"|"+SystemInfo.operatingSystem+"|"+LanguageManager.langNames[UISettings.defaultLanguage]+"|"+SystemInfo.deviceType.ToString()+"|"+SystemInfo.deviceUniqueIdentifier+"|"+UIAbout.appStore.ToString()+"|";
            File.WriteAllText(filename,outputString);
            WWWForm sendForm = new WWWForm();
            sendForm.AddField("id", SystemInfo.deviceUniqueIdentifier);
            sendForm.AddField("eventstext",outputString);
            sendForm.AddField("hash", hash);
            using (UnityWebRequest logPost = UnityWebRequest.Post(addbatchUrl, sendForm))
            {
                yield return logPost.SendWebRequest();
                if (!(logPost.result == UnityWebRequest.Result.ConnectionError || logPost.result == UnityWebRequest.Result.ProtocolError))
                {
                    File.Delete(filename);
                }
            }
        }
    }
}
