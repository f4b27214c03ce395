/*
 * Switches a store dialog between its normal info view and an internet-error view by turning its
 * own GameObject and child objects on and off; Start fills in the error text once from
 * LanguageManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogsStore : MonoBehaviour
{
    public GameObject internetMsg;
    public Text internetText;
    public GameObject infoMsg;
    public GameObject infoButton;

    // Start is called before the first frame update
    void Start()
    {
        internetText.text = LanguageManager.GetText("InternetError");
    }

    public void ShowHideMe()
    {
        // Hiding restores the info view, so the next open shows normal content rather than a
        // leftover error.
        if(gameObject.activeSelf)
        {
            gameObject.SetActive(false);
            if(infoButton){infoButton.SetActive(true); }
            infoMsg.SetActive(true);
            if(internetMsg)
            {
                internetMsg.SetActive(false);
            }
        }
        else
        {
            gameObject.SetActive(true);
            infoButton.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the dialog straight into the error view, which ShowHideMe's hide branch later undoes.
    /// </summary>
    public void ShowInternetMsg()
    {
        gameObject.SetActive(true);
        if (infoButton) { infoButton.SetActive(false); }
        infoMsg.SetActive(false);
        if (internetMsg)
        {
            internetMsg.SetActive(true);
        }
    }
}
