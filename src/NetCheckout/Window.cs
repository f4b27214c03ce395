/*
 * Drives a dialog panel with a header, body, image and one action button, shown or hidden by
 * switching its GameObject on or off. SetButton rebuilds the button's listeners on each call. A
 * click then runs the given action and hides the button and any toggle group. An OK button also
 * destroys the parent object and cancels the order.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace NetCheckout
{
    public class Window : MonoBehaviour
    {
        // Variables
        //-------------
        public Text header;
        public Text body;
        public Image image;
        public Button button;
        public ToggleGroup toggleGroup;
        public Text cancelText;
        public bool IsDisplayed
        {
            get
            {
                return gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// Because the key is OK, this also attaches DestroyMe, so a click before any later
        /// SetButton call destroys the parent and cancels the order.
        /// </summary>
        private void Awake()
        {
            // Register HIDE function to button onclick event
            SetButton("OK", Hide);
            cancelText.text = LanguageManager.GetText("Cancel");
            cancelText.transform.parent.gameObject.SetActive(true);

        }

        public void SetHeader(string text)
        {
            // These are substring checks, so any header containing one of the phrases is replaced
            // wholesale by its localized text.
            if (text.Contains("Waiting for your payment")){
                text = LanguageManager.GetText("PayWaiting");
            }
            if (text.Contains("Confirm Purchase"))
            {
                text = LanguageManager.GetText("PayConfirm");
            }
            if (text.Contains("Purchase Complete"))
            {
                text = LanguageManager.GetText("PayComplete");
                // Only Awake re-enables the cancel control, so it stays hidden for the rest of
                // this window's life.
                cancelText.transform.parent.gameObject.SetActive(false);
            }
            header.text = text;
        }

        public void SetImage(Sprite sprite)
        {
            image.sprite = sprite;
        }

        public void SetBody(string text)
        {
            body.text = text;
        }

        /// <summary>
        /// Clears earlier listeners first, so only the newest action runs, and a null action falls
        /// back to Hide. Listeners fire in the order added: the action, HideButton, then DestroyMe
        /// for OK.
        /// </summary>
        public void SetButton(string text, UnityAction action)
        {
            // Remove any existing functions from the button
            button.onClick.RemoveAllListeners();
            // Assign the inputted function
            button.onClick.AddListener(action ?? Hide);
            // Also cause the button to hide
            button.onClick.AddListener(HideButton);

            // Set button text
            button.GetComponentInChildren<Text>().text = LanguageManager.GetText(text);
            SetButtonActive(true);

			// Compares the shown text, so the key and its localized text both match; an unassigned
			// toggleGroup is skipped.
			if (LanguageManager.GetText(text) == LanguageManager.GetText("Buy") && toggleGroup) {
				toggleGroup.gameObject.SetActive (true);
			}

            if (LanguageManager.GetText(text) == LanguageManager.GetText("OK"))
            {
                button.onClick.AddListener(DestroyMe);
            }
        }

        public void SetButtonActive(bool active)
        {
            button.gameObject.SetActive(active);
        }

        public void Display()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
			if (toggleGroup) {
				toggleGroup.gameObject.SetActive (false);
			}
        }

        public void DestroyMe ()
        {
            // Unity defers Destroy until the frame ends, so CancelOrder below still runs; removing
            // the parent takes this window with it.
            Destroy(gameObject.transform.parent.gameObject);
            quabeTixCheckout.CancelOrder();
        }

        /// <summary>
        /// Unlike Hide, leaves the window visible.
        /// </summary>
        void HideButton()
        {
                button.gameObject.SetActive(false);
			    if (toggleGroup) {
				    toggleGroup.gameObject.SetActive (false);
			    }
        }
    }
}
