/*
 * Shows and hides its own GameObject as a dialog and fills in the title and message texts; hiding
 * also clears the shared UIAbout.messageString.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogAbout : MonoBehaviour
{
    public Text title;
    public Text message;

    public void ShowMe()
    {
        gameObject.SetActive(true);
    }

    public void HideMe()
    {
        UIAbout.messageString = "";
        gameObject.SetActive(false);
    }

    public void SetTitle(string text)
    {
        title.gameObject.SetActive(true);
        title.text = text;
    }

    public void SetText(string text)
    {
        message.text = text;
    }
}
