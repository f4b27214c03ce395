/*
 * Sets a UI Text's string and alignment and makes it active, either on the Text itself or on a
 * Button's label. When defaultAlignArabic is true and the loaded language is Arabic, alignment
 * becomes MiddleRight; otherwise alignDefault applies.
 */
using UnityEngine;
using UnityEngine.UI;

public static class HelperUI {

    public static void TextControl(Text textControl, string text, TextAnchor alignDefault = TextAnchor.MiddleLeft, bool defaultAlignArabic = true)
    {
        textControl.text = text;
        textControl.alignment = defaultAlignArabic ? (LanguageManager.langNames[LanguageManager.loadedLang] == "Arabic" ? TextAnchor.MiddleRight : alignDefault) : alignDefault;
        textControl.gameObject.SetActive(true);
    }

    public static void ButtonControl(Button buttonControl, string text, TextAnchor alignDefault = TextAnchor.MiddleLeft, bool defaultAlignArabic = true)
    {
        // The label must be the button's first child transform.
        Text t = buttonControl.transform.GetChild(0).GetComponent<Text>();
        t.text = text;
        t.alignment = defaultAlignArabic ? (LanguageManager.langNames[LanguageManager.loadedLang] == "Arabic" ? TextAnchor.MiddleRight : alignDefault) : alignDefault;
        t.gameObject.SetActive(true);
    }

}
