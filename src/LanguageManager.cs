using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Placed in the Splash scene: loads the starting language, then sets allDone.
public class LanguageManager : MonoBehaviour
{
    // Index order of UISettings' language handlers, spelled as SystemLanguage names them.
    public static string[] langNames = { "English", "French", "German", "Italian", "Portuguese", "Spanish",
        "Russian", "Japanese", "Chinese", "Korean", "Arabic", "Hindi" };
    public static int loadedLang = 0;
    public static bool allDone = false;

    static Dictionary<string, string> texts = new Dictionary<string, string>();

    // Texts from the first frame on, in the language known so far.
    void Awake()
    {
        allDone = false;
        if (texts.Count == 0)
        {
            Load();
        }
    }

    // First Update: every Start has run, so PlayIntroSound has set UISettings.defaultLanguage.
    void Update()
    {
        if (!allDone)
        {
            Load();
            allDone = true;
        }
    }

    static void Load()
    {
        IEnumerator load = LoadLanguage(UISettings.defaultLanguage);
        while (load.MoveNext()) { }
    }

    // Text in the loaded language, or the key itself where it has none.
    public static string GetText(string key)
    {
        string value;
        if (key != null && texts.TryGetValue(key, out value))
        {
            return value;
        }
        return key;
    }

    // Files hold one "key=value" a line; "\n" (backslash, n) in a value is a line break.
    public static IEnumerator LoadLanguage(int index)
    {
        if (index < 0 || index >= langNames.Length)
        {
            index = 0;
        }
        TextAsset file = Resources.Load<TextAsset>("Languages/" + langNames[index]);
        if (file == null)
        {
            Debug.LogError("Language file missing: " + langNames[index]);
            yield break;
        }
        Dictionary<string, string> newTexts = new Dictionary<string, string>();
        foreach (string line in file.text.TrimStart('\uFEFF').Split('\n'))
        {
            int eq = line.IndexOf('=');
            if (eq > 0)
            {
                newTexts[line.Substring(0, eq)] = line.Substring(eq + 1).TrimEnd('\r').Replace("\\n", "\n");
            }
        }
        texts = newTexts;
        loadedLang = index;
    }
}
