/*
 * Drives the about and unlock screen: it shows licence, token or subscription status, sells items
 * through a web checkout or store in-app purchases, and unlocks the game from an email and key
 * code that generatePassword must reproduce and a server must bind to this device. Start seeds
 * fallback prices and launches GetPrices, which replaces unlockOptions from a downloaded or cached
 * list. Update polls the input fields and static flags every frame. Most flows change the shared
 * statics (unlocked, koins, expiration, messageString) and then call InitInterface followed by
 * UpdateInterface to pick the panels again. Web purchases run InitiatePurchase, OnUnlock,
 * OnRetrieveEmail and PurchaseRegistration in that order; manual unlocks run OnClickButtonUnlock
 * into checkRegister, and VerifyPurchase fills in the key from a server reply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Networking;
using System.Text;

using Gley.EasyIAP.Internal;


public class UIAbout : MonoBehaviour
{
	/// <summary>
	/// One purchasable item. option is a name that InitiatePurchase passes to
	/// LanguageManager.GetText and PurchaseRegistration sends to the server, and the price strings
	/// are shown after a "US $" prefix; only priceDesktop is read in this class.
	/// </summary>
	public class UnlockOption
	{
		public string option;
		public string priceDesktop;
		public string priceMobile;
	}

	/// <summary>
	/// True on store builds, set in Start for the listed AppStore values; while the game is locked,
	/// UpdateInterface then shows the in-app purchase panel instead of the web checkout panel.
	/// </summary>
	public static bool unibill;

	/// <summary>
	/// Application.platform as text, set in Start; sent as OS in the registration forms and added
	/// to the support email subject.
	/// </summary>
	public static string theplatform;

	/// <summary>
	/// Set to SystemInfo.deviceUniqueIdentifier by OnClickButtonUnlock just before checkRegister
	/// starts, and posted as MAC by the three registration coroutines.
	/// </summary>
	public static string themacaddress;

	/// <summary>
	/// Update shows this in dialogAbout on every frame while it is non-empty; within this class
	/// only Start and OnClickButtonUnlock clear it.
	/// </summary>
	public static string messageString = "";
	/// <summary>
	/// Lookup table for generatePassword: a character's position in this string is its numeric
	/// value, and positions are also used to index back into it, so changing its length or order
	/// changes every key code generatePassword produces.
	/// </summary>
	public static string AsciiChars =
		"          " + "          " + "          " + "   " +
		"! " + "#$%&" + "\'" + "()*+,-./0123456789:;<=>?@" +
		"ABCDEFGHIJKLMNOPQRSTUVWXYZ" +
		"[" + " " + "]" + "^_`" +
		"abcdefghijklmnopqrstuvwxyz" +
		"{|}~" + " ";
	/// <summary>
	/// Endpoints that checkRegister posts a key to, chosen by key kind: themaddress for licence
	/// keys, thepaddress for token keys and thesaddress for subscription keys; datesaddress is used
	/// by VerifyPurchase.
	/// </summary>
	public static string themaddress = "https://www.tilegames.example/pppelmfhustyeurmnv/SQLCheck.php";
	public static string thepaddress = "https://www.tilegames.example/pppelmfhustyeurmnv/PPPCheck.php";
	public static string theppaddress = "https://www.tilegames.example/pppelmfhustyeurmnv/PPPSubs.php";
	public static string thesaddress = "https://www.tilegames.example/pppelmfhustyeurmnv/MSSCheck.php";
	public static string datesaddress = "https://www.tilegames.example/pppelmfhustyeurmnv/SQLCheckDates2.php";
	/// <summary>
	/// Whether a licence or subscription is active; together with koins and expiration it decides
	/// which panels UpdateInterface shows and whether the version label reads as a trial.
	/// </summary>
	public static bool unlocked = false;
	public static string expiration = "";
	/// <summary>
	/// Update compares showOK with prevShowOK each frame and rebuilds the panels once per change,
	/// so flipping showOK anywhere requests a full refresh.
	/// </summary>
	public static bool showOK = false;
	public static bool prevShowOK = false;
	/// <summary>
	/// gameName goes into the purchase registration form, gameNameKEY is both the licence keyword
	/// for generatePassword and the Game field of licence checks, and gameNameURL goes into the
	/// support email subject.
	/// </summary>
	public static string gameName = "MahJong";
	public static string gameNameKEY = "MacJong";
	public static string gameNameURL = "MahJong";
	/// <summary>
	/// Remaining tokens. Any positive count shows the support panel just as an unlock does; it is
	/// set from server replies in PurchaseRegistration and checkRegister.
	/// </summary>
	public static int koins;
	public static bool coincharged;
	/// <summary>
	/// The build's store. Start turns unibill on for the listed values, the test shortcut in Update
	/// skips the Unlocked value, and UpdateInterface uses a different website text for Steam.
	/// </summary>
	public static AppStore appStore;

	// --- STRINGS ------------------------------------
	public static string emailString = "";
	/// <summary>
	/// Mirrors inputKeyCode every frame in Update; OnClickButtonUnlock trims it, and checkRegister
	/// and the registration coroutines send it as Key.
	/// </summary>
	public static string keycodeString = "";
	// ------------------------------------------------

	[Header("Interface general")]
	public Text textTitle;
	public Text textAppVersion;
	public Text textKoinsOrExpiration;
	public GameObject panelLogo;
	public GameObject panelLogoSpace;

	[Header("Panel Manual Unlock")]
	public GameObject panelManualUnlock;
	public Text textButtonManualUnlock;
	public Text textAboutManualUnlock;
	public Text textAboutManualUnlockLong;

	[Header("Panel unlock")]
	public GameObject panelUnlock;
	public Text textEmail;
	public InputField inputEmail;
	public GameObject buttonVerify;
	public Text textKeyCode;
	public InputField inputKeyCode;
	public GameObject buttonUnlock;

	[Header("Panel purchase")]
	public GameObject panelPurchase;
	public GameObject buttonLicense;
	public Text textButtonLicense;
	public GameObject buttonTokens;
	public Text textButtonTokens;
	public GameObject buttonSubscription;
	public Text textButtonSubscription;
	public Text textAboutPurchaseLicense;
	public Text textAboutPurchaseTokens;
	public Text textAboutPurchaseSubscriptions;

	[Header("Panel purchase unibill")]
	public GameObject panelPurchaseUnibill;
	public GameObject buttonUnibillLicense;
	public GameObject buttonUnibillTokens;
	public GameObject buttonUnibillSubscription;
	public GameObject buttonUnibillRestore;
	public Text textAboutPurchaseUnibillLicense;
	public Text textAboutPurchaseUnibillTokens;
	public Text textAboutPurchaseUnibillSubscription;
	public Text textAboutPurchaseUnibillRestore;

	[Header("Panel support")]
	public GameObject panelSupport;
	public Text textAboutThankYou;
	public GameObject buttonEmail;
	public GameObject buttonWebsite;
	public GameObject buttonSupport;
	public Text textAboutSupportEmail;
	public Text textAboutSupportWebsite;
	public Text textAboutSupportSupport;

	[Header("Panel messages")]
	public GameObject panelMessages;
	public Text textMessages;
	public GameObject buttonMessageOption;

	// --- NO EDITABLES
	private string prevCredentials = "";
	/// <summary>
	/// Cleared when the price download fails; the web purchase buttons and switching into manual
	/// unlock then show InternetError instead of acting.
	/// </summary>
	private bool online = true;
	/// <summary>
	/// Last server reply, shared by checkRegister and the three registration coroutines; "Error"
	/// marks a failed request, and after parsing it holds the device id the key is bound to, or
	/// "Unassigned".
	/// </summary>
	private string theresult;
	private string buyURL;
	private bool XCstarted = false;
	private bool showXCVerify = false;
	/// <summary>
	/// completeEmail shows the Verify button and showButtonLock the Unlock button; Update sets them
	/// from the input fields and UpdateInterface reads them.
	/// </summary>
	private bool completeEmail = false;
	private bool showButtonLock = false;
	/// <summary>
	/// Count of VerifyPurchase attempts, stored under the VT preference; once it is above 9 further
	/// verification is refused.
	/// </summary>
	private int verifyTries = 0;
	private bool XCverified = false;
	private bool appFocus = false;
	private bool showCancel = false;
	/// <summary>
	/// Set to true to ask Update to run UpdateInterface once on the next frame; Update clears it
	/// before calling.
	/// </summary>
	public static bool updateInterface = true;

	/// <summary>
	/// Web checkout that InitiatePurchase and OnUnlock use to buy an item and then fetch the
	/// buyer's email.
	/// </summary>
	public quabeTixCheckout checkout;

	public DialogAbout dialogAbout;

	// manual unlock
	private bool manualUnlock = false;

	/// <summary>
	/// Row 0 is the licence, row 1 the subscription and row 2 the tokens throughout this class
	/// (InitiatePurchase, OnRetrieveEmail and every price label), so the downloaded price list has
	/// to keep that row order.
	/// </summary>
	public static UnlockOption[] unlockOptions;
	/// <summary>
	/// Order id with the processor name prefixed by OnUnlock, sent as the order field by
	/// PurchaseRegistration.
	/// </summary>
	public static string orderID;
	/// <summary>
	/// Index into unlockOptions of the purchase in progress, -1 before any; OnRetrieveEmail and
	/// PurchaseRegistration branch on it.
	/// </summary>
	public static int boughtItem = -1;

	public IAPCheckout iapCheckout;

	void Start()
	{
		// Three fallback rows holding desktop prices only; their option names stay null until
		// GetPrices fills the list.
		unlockOptions = new UnlockOption[3];
		unlockOptions[0] = new UnlockOption();
		unlockOptions[1] = new UnlockOption();
		unlockOptions[2] = new UnlockOption();

		unlockOptions[0].priceDesktop = "24.99";
		unlockOptions[1].priceDesktop = "4.99";
		unlockOptions[2].priceDesktop = "0.99";

		showCancel = false;

		showOK = false;
		messageString = "";
		// The counter is written as zero and then read back, so verifyTries begins each Start at
		// 0.
		PlayerPrefs.SetInt("VT", 0);
		verifyTries = PlayerPrefs.GetInt("VT", 0);
		theplatform = Application.platform.ToString();

		// GetPrices runs as a coroutine, so the UpdateInterface below shows the fallback prices
		// and GetPrices refreshes the labels once the download or cache has been read.
		StartCoroutine(GetPrices());

		InitInterface();
		UpdateInterface();

		// Checkout starts with paypalProcessor off; OnUnlock flips it after a failed payment so
		// the next attempt goes through the other processor.
		ToggleProcessors.paypalProcessor = false;

		// Store builds use in-app purchases: unibill switches UpdateInterface to the store panel
		// and iapCheckout is enabled to drive it.
		if (appStore == AppStore.MacAppStore || appStore == AppStore.iOSAppStore || appStore == AppStore.Google || appStore == AppStore.Amazon || appStore == AppStore.WindowsStore)
		{
			unibill = true;
			iapCheckout.enabled = true;
		}
	}

	/// <summary>
	/// Downloads the price list. On failure it marks the game offline and uses the copy cached
	/// under Prices by the last successful download; with no cache the list is empty and
	/// populateUnlockOptions keeps the defaults from Start.
	/// </summary>
	IEnumerator GetPrices()
	{
		string itemlist = "";
		UnityWebRequest www = UnityWebRequest.Get("https://www.tilegames.example/" + "MahJong" + "/prices.txt");
		yield return www.SendWebRequest();
		if (www.result != UnityWebRequest.Result.Success)
		{
			Debug.Log(www.error);
			online = false;
			itemlist = PlayerPrefs.GetString("Prices", "");
		}
		else
		{
			itemlist = www.downloadHandler.text;
			PlayerPrefs.SetString("Prices", itemlist);
		}
		populateUnlockOptions(itemlist);
		UpdateInterface();
	}


	/// <summary>
	/// Parses one option per line as option|desktop|mobile and replaces the whole array, so each
	/// line needs at least three fields; for example "License|24.99|19.99" gives option "License"
	/// and priceDesktop "24.99". An empty string keeps the current array.
	/// </summary>
	public void populateUnlockOptions(string itemlist)
	{
		if (String.IsNullOrEmpty(itemlist))
		{
			return;
		}

		string[] items = itemlist.Split('\n');
		unlockOptions = new UnlockOption[items.Length];
		int i = 0;
		foreach (string item in items)
		{
			string[] hitems = item.Split('|');
			unlockOptions[i] = new UnlockOption();
			unlockOptions[i].option = hitems[0];
			unlockOptions[i].priceDesktop = hitems[1];
			unlockOptions[i].priceMobile = hitems[2];
			i++;
		}

	}

	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update()
	{
		// Rebuilds the panels when showOK differs from the previous frame; prevShowOK is updated
		// after the check so each change triggers once.
		if (showOK != prevShowOK)
		{
			InitInterface();
			UpdateInterface();
		}
		prevShowOK = showOK;

		if (updateInterface)
		{
			updateInterface = false;
			UpdateInterface();
		}

		// The dialog is shown again on every frame while messageString stays non-empty.
		if (!String.IsNullOrEmpty(messageString))
		{
			dialogAbout.SetTitle(LanguageManager.GetText("Notification"));
			dialogAbout.SetText(messageString);
			dialogAbout.ShowMe();
		}

		// The fields are copied into the statics every frame so the credential checks below and
		// the unlock coroutines see current input.
		emailString = inputEmail.text;
		keycodeString = inputKeyCode.text;

		// TEST -------------------------------------------------------
		if (Input.GetKeyDown("l"))
		{
			// Test shortcut: Cmd+L, or L alone on mobile, drops the unlock and tokens held in
			// memory, except on the Unlocked store build; Cmd+K does the same on any build and
			// also clears unibill so the web checkout panels appear.
			if ((Input.GetKey("left cmd") || Input.GetKey("right cmd") || PlayIntroSound.mobile) && appStore != AppStore.Unlocked)
			{
				unlocked = false;
				koins = 0;
				textKoinsOrExpiration.text = "";
				InitInterface();
				UpdateInterface();
			}
		}
		if (Input.GetKeyDown("k"))
		{
			if ((Input.GetKey("left cmd") || Input.GetKey("right cmd") || PlayIntroSound.mobile))
			{
				unlocked = false;
				koins = 0;
				textKoinsOrExpiration.text = "";
				unibill = false;
				InitInterface();
				UpdateInterface();
			}
		}
		// ------------------------------------------------------------

		if (prevCredentials != "" && !XCstarted)
		{
			// Once some input has been seen, Verify is hidden again if the email stops looking
			// complete (at least 7 characters with @ and .), and Unlock is hidden if the key field
			// is emptied.
			if (completeEmail)
			{
				if (emailString.Length <= 6 || !emailString.Contains("@") || !emailString.Contains("."))
				{
					completeEmail = false;
					updateInterface = true;
				}
			}
			if (showButtonLock)
			{
				if (keycodeString == "")
				{
					showButtonLock = false;
					updateInterface = true;
				}
			}
		}

		// --- VERIFICAR +CREDENCIALES -----
		if (!completeEmail && emailString.Length > 6 && emailString.Contains("@") && emailString.Contains(".")
			&& keycodeString == "" && !XCstarted)
		{
			completeEmail = true;
			updateInterface = true;
		}
		// ---------------------------------

		// --- VERIFICAR CREDENCIALES COMPLETAS ----
		if (!showButtonLock && emailString.Length > 6 && emailString.Contains("@") && emailString.Contains(".")
			&& keycodeString != "" && !XCstarted)
		{
			// Email and key are both present, so Unlock is shown; completeEmail is not cleared
			// here, so Verify can stay visible alongside it.
			showButtonLock = true;
			updateInterface = true;
		}
		// ---------------------------------
		prevCredentials = emailString + keycodeString;
	}

	/// <summary>
	/// Resets to the base layout with only the manual unlock panel visible; callers follow it with
	/// UpdateInterface, which picks the real panel set.
	/// </summary>
	void InitInterface()
	{
		panelLogo.SetActive(false);
		panelLogoSpace.SetActive(false);
		panelManualUnlock.SetActive(true);
		panelUnlock.SetActive(false);
		panelPurchase.SetActive(false);
		panelPurchaseUnibill.SetActive(false);
		panelMessages.SetActive(false);
		panelSupport.SetActive(false);
		buttonMessageOption.SetActive(false);
	}

	/// <summary>
	/// Picks panels from the unlock state in order: an unlock or tokens shows support; otherwise a
	/// store build shows the in-app panel and returns; otherwise the web checkout or the key entry
	/// panel is shown and it returns. The support section at the end is reached only when unlocked
	/// is set or koins is non-zero.
	/// </summary>
	void UpdateInterface()
	{
		Debug.Log("UpdateInterface Unlocked: " + unlocked + " Koins: " + koins);

		textAboutManualUnlockLong.text = LanguageManager.GetText("AboutManualUnlockLong");

		// label for manual unlock
		if (manualUnlock)
		{
			textButtonManualUnlock.text = LanguageManager.GetText("Automatic Unlock");
			textAboutManualUnlock.text = LanguageManager.GetText("AboutAutomaticUnlock");
		}
		else
		{
			textButtonManualUnlock.text = LanguageManager.GetText("Manual Unlock");
			textAboutManualUnlock.text = LanguageManager.GetText("AboutManualUnlock");
		}



		// --- APP VERSION NUMBER ------------------------------------
		if (expiration != "" || koins > 1 || unlocked)
		{
			// Non-trial label for a subscription, a licence or more than one token; with koins 1
			// and nothing else the label still reads as a trial version.
			textAppVersion.text = LanguageManager.GetText("Version") + " " + PlayIntroSound.gameversion;
		}
		else
		{
			textAppVersion.text = LanguageManager.GetText("Trial Version") + " " + PlayIntroSound.gameversion;
		}
		// ------------------------------------------------

		// --- UNLOCKED ---
		if (unlocked || koins > 0)
		{
			// Tokens take precedence over a subscription expiry in the status label, and the label
			// is activated only when one of them has set text.
			if (koins > 0)
			{
				textKoinsOrExpiration.text = koins.ToString() + " " + LanguageManager.GetText("Tokens");
			}
			if (koins == 0 && unlocked && expiration != "")
			{
				textKoinsOrExpiration.text = LanguageManager.GetText("Subscription expires on") + " " + expiration;
			}
			if (textKoinsOrExpiration.text != "")
			{
				textKoinsOrExpiration.gameObject.SetActive(true);
			}

			// TEXTO VALORA NUESTRO TRABAJO
			HelperUI.TextControl(textAboutThankYou, LanguageManager.GetText("AboutThankYou"), TextAnchor.MiddleLeft, true);
			panelSupport.SetActive(true);
			panelLogo.SetActive(true);
			panelLogoSpace.SetActive(true);

			panelManualUnlock.SetActive(false);
			panelPurchaseUnibill.SetActive(false);
			panelPurchase.SetActive(false);
			panelUnlock.SetActive(false);
		}
		// ----------------
		// --- UNLOCK PANEL PARTE 2 ---------------------------
		else if (!unibill || !IAPCheckout.iapReady)
		{
			// Key entry panel for web builds, or for a store build whose store is not ready; when
			// the game is locked on a store build, the branch below hides it again.
			panelUnlock.SetActive(true);

			HelperUI.TextControl(textEmail, LanguageManager.GetText("Email"), TextAnchor.MiddleLeft, false);
			HelperUI.TextControl(textKeyCode, LanguageManager.GetText("Key Code"), TextAnchor.MiddleLeft, false);
			if (completeEmail)
			{
				buttonVerify.GetComponentInChildren<Text>().text = LanguageManager.GetText("Verify");
				buttonVerify.gameObject.SetActive(true);
			}
			else
			{
				buttonVerify.gameObject.SetActive(false);
			}
			if (showButtonLock)
			{
				buttonUnlock.GetComponentInChildren<Text>().text = LanguageManager.GetText("Unlock");
				buttonUnlock.gameObject.SetActive(true);
			}
			else
			{
				buttonUnlock.gameObject.SetActive(false);
			}
		}
		// ----------------

		if (!unlocked && koins == 0)
		{
			if (unibill)
			{
				// --- PURCHASE PANEL UNIBILL --------------------------
				panelSupport.SetActive(false);
				panelLogo.SetActive(false);
				panelLogoSpace.SetActive(false);

				panelPurchaseUnibill.SetActive(true);
				panelPurchase.SetActive(false);
				panelUnlock.SetActive(false);
				panelManualUnlock.SetActive(false);

				// LICENCIA
				HelperUI.TextControl(textAboutPurchaseUnibillLicense, LanguageManager.GetText("AboutPurchaseLicense"), TextAnchor.MiddleLeft, true);
				// The store price is asked for only when the store is ready; the "-" placeholder
				// or a "$0.01" reply falls back to the listed desktop price of row 0.
				string priceMsg = "-";
				if (IAPCheckout.iapReady)
				{
					priceMsg = Gley.EasyIAP.API.GetLocalizedPriceString(Gley.EasyIAP.ShopProductNames.MahJongGameLicense);
				}
				if (priceMsg == "$0.01" || priceMsg == "-")
				{
					priceMsg = "US $" + unlockOptions[0].priceDesktop;
				}
				buttonUnibillLicense.GetComponent<Button>().interactable = IAPCheckout.iapReady;
				buttonUnibillLicense.GetComponentInChildren<Text>().text = LanguageManager.GetText("License") + "\n" + priceMsg;

				// TOKENS
				HelperUI.TextControl(textAboutPurchaseUnibillTokens, LanguageManager.GetText("AboutPurchaseTokens"), TextAnchor.MiddleLeft, true);
				string priceMsg2 = "-";
				if (IAPCheckout.iapReady)
				{
					priceMsg2 = Gley.EasyIAP.API.GetLocalizedPriceString(Gley.EasyIAP.ShopProductNames.MahJongGameSessions);
				}
				if (priceMsg2 == "$0.01" || priceMsg2 == "-")
				{
					// Tokens fall back to row 2 and the subscription to row 1, matching the
					// unlockOptions order.
					priceMsg2 = "US $" + unlockOptions[2].priceDesktop;
				}
				buttonUnibillTokens.GetComponent<Button>().interactable = IAPCheckout.iapReady;
				buttonUnibillTokens.GetComponentInChildren<Text>().text = "10 " + LanguageManager.GetText("Tokens") + "\n" + priceMsg2;

				// SUBSCRIPCION
				HelperUI.TextControl(textAboutPurchaseUnibillSubscription, LanguageManager.GetText("AboutPurchaseSubscription"), TextAnchor.MiddleLeft, true);
				string priceMsg3 = "-";
				if (IAPCheckout.iapReady)
				{
					priceMsg3 = Gley.EasyIAP.API.GetLocalizedPriceString(Gley.EasyIAP.ShopProductNames.MahJongGameSubscription);
				}
				if (priceMsg3 == "$0.01" || priceMsg3 == "-")
				{
					priceMsg3 = "US $" + unlockOptions[1].priceDesktop;
				}
				buttonUnibillSubscription.GetComponent<Button>().interactable = IAPCheckout.iapReady;
				buttonUnibillSubscription.GetComponentInChildren<Text>().text = LanguageManager.GetText("Subscription") + "\n" + priceMsg3;

				// RESTAURAR
				HelperUI.TextControl(textAboutPurchaseUnibillRestore, LanguageManager.GetText("AboutRestoreShort"), TextAnchor.MiddleLeft, true);
				buttonUnibillRestore.GetComponentInChildren<Text>().text = LanguageManager.GetText("Restore");
				buttonUnibillRestore.GetComponent<Button>().interactable = IAPCheckout.iapReady;


				return;
			}

			// --- PURCHASE PANEL / UNLOCK PARTE 1 --------------------------

			panelSupport.SetActive(false);
			panelLogo.SetActive(false);
			panelLogoSpace.SetActive(false);
			panelPurchaseUnibill.SetActive(false);

			// manualUnlock swaps the purchase buttons for the email and key panel.
			if (manualUnlock)
			{
				panelUnlock.SetActive(true);
				panelPurchase.SetActive(false);
				panelManualUnlock.SetActive(false);
			}
			else
			{
				panelUnlock.SetActive(false);
				panelPurchase.SetActive(true);
				panelManualUnlock.SetActive(true);
			}

			// LICENCIA
			HelperUI.TextControl(textAboutPurchaseLicense, LanguageManager.GetText("AboutPurchaseLicense"), TextAnchor.MiddleLeft, true);
			// Web checkout labels take prices straight from the downloaded or default desktop
			// prices.
			string priceMsgLicense = "US $" + unlockOptions[0].priceDesktop;
			buttonLicense.GetComponentInChildren<Text>().text = LanguageManager.GetText("License") + "\n" + priceMsgLicense;

			// TOKENS
			HelperUI.TextControl(textAboutPurchaseTokens, LanguageManager.GetText("AboutPurchaseTokens"), TextAnchor.MiddleLeft, true);
			string priceMsgTokens = "US $" + unlockOptions[2].priceDesktop;
			buttonTokens.GetComponentInChildren<Text>().text = "10 " + LanguageManager.GetText("Tokens") + "\n" + priceMsgTokens;

			// SUBSCRIPCION
			HelperUI.TextControl(textAboutPurchaseSubscriptions, LanguageManager.GetText("AboutPurchaseSubscription"), TextAnchor.MiddleLeft, true);
			string priceMsgSubscription = "US $" + unlockOptions[1].priceDesktop;
			buttonSubscription.GetComponentInChildren<Text>().text = LanguageManager.GetText("Subscription") + "\n" + priceMsgSubscription;

			return;
		}
		// ----------------


		// --- SUPPORT PANEL ---------------------------
		panelSupport.SetActive(true);
		panelLogo.SetActive(true);
		panelLogoSpace.SetActive(true);
		panelPurchaseUnibill.SetActive(false);
		panelPurchase.SetActive(false);
		panelUnlock.SetActive(false);
		panelManualUnlock.SetActive(false);

		// For defaultLanguage 10 the support texts are shown without the appended contact address
		// or website.
		if (UISettings.defaultLanguage == 10)
		{
			HelperUI.TextControl(textAboutSupportEmail, LanguageManager.GetText("AboutSendEmail"), TextAnchor.MiddleLeft, true);
		}
		else
		{
			HelperUI.TextControl(textAboutSupportEmail, LanguageManager.GetText("AboutSendEmail") + " info@tilegames.example.", TextAnchor.MiddleLeft, true);
		}
		// BOTON EMAIL
		buttonEmail.GetComponentInChildren<Text>().text = LanguageManager.GetText("Email");

		// Steam builds use a different more-games text.
		if (appStore == AppStore.Steam)
		{
			if (UISettings.defaultLanguage == 10)
			{
				HelperUI.TextControl(textAboutSupportWebsite, LanguageManager.GetText("AboutMoreGamesSteam"), TextAnchor.MiddleLeft, true);
			}
			else
			{
				HelperUI.TextControl(textAboutSupportWebsite, LanguageManager.GetText("AboutMoreGamesSteam") + " www.tilegames.example.", TextAnchor.MiddleLeft, true);
			}
		}
		else
		{
			if (UISettings.defaultLanguage == 10)
			{
				HelperUI.TextControl(textAboutSupportWebsite, LanguageManager.GetText("AboutMoreGames"), TextAnchor.MiddleLeft, true);
			}
			else
			{
				HelperUI.TextControl(textAboutSupportWebsite, LanguageManager.GetText("AboutMoreGames") + " www.tilegames.example.", TextAnchor.MiddleLeft, true);
			}
		}
		// BOTON WEBSITE
		buttonWebsite.GetComponentInChildren<Text>().text = LanguageManager.GetText("Website");

		// SUPPORT
		HelperUI.TextControl(textAboutSupportSupport, LanguageManager.GetText("AboutSupport"), TextAnchor.MiddleLeft, true);
		buttonSupport.GetComponentInChildren<Text>().text = LanguageManager.GetText("Support");
		// ----------------
	}

	// OnClick
	public void OnClickManualUnlock()
	{
		// Switching into manual unlock needs the price download to have succeeded; switching back
		// out works offline.
		if (!online && !manualUnlock)
		{
			messageString = LanguageManager.GetText("InternetError");
			return;
		}
		manualUnlock = !manualUnlock;
		UpdateInterface();
	}

	// OnClick
	public void OnClickButtonSupport()
	{
		Application.OpenURL("https://www.tilegames.example/Support/index.html");
	}

	// OnClick
	public void OnClickButtonWebsite()
	{
		Application.OpenURL("https://www.tilegames.example/Games/");
	}

	// OnClick
	public void OnClickButtonEmail()
	{
		// The subject carries the game name and platform, escaped so it is valid inside the mailto
		// URI.
		Application.OpenURL("mailto:info@tilegames.example?subject=" + Uri.EscapeDataString(gameNameURL + "-" + theplatform));
	}

	// OnClick
	public void OnClickButtonLicense()
	{
		// Each web purchase button refuses to start checkout offline and shows InternetError
		// through messageString instead.
		if (!online)
		{
			messageString = LanguageManager.GetText("InternetError");
			return;
		}

		StartCoroutine(Analytiks.LogEvent("Purchase License"));
		InitiatePurchase(0);
	}

	// OnClick
	public void OnClickButtonSubscription()
	{
		if (!online)
		{
			messageString = LanguageManager.GetText("InternetError");
			return;
		}
		StartCoroutine(Analytiks.LogEvent("Purchase Subscription"));
		InitiatePurchase(1);
	}

	// OnClick
	public void OnClickButtonTokens()
	{
		if (!online)
		{
			messageString = LanguageManager.GetText("InternetError");
			return;
		}
		StartCoroutine(Analytiks.LogEvent("Purchase Tokens"));
		InitiatePurchase(2);
	}

	/// <summary>
	/// Records the item for OnRetrieveEmail, formats PayInitialPrompt with the localized option
	/// name as {0} and the desktop price as {1}, and hands the purchase to checkout with OnUnlock
	/// as the completion callback.
	/// </summary>
	void InitiatePurchase(int item)
	{
		boughtItem = item;
		string tempString = LanguageManager.GetText("PayInitialPrompt");
		string tempItem = LanguageManager.GetText(unlockOptions[item].option);
		string tempPrice = unlockOptions[item].priceDesktop;

		tempString = string.Format(tempString, tempItem, tempPrice);
		checkout.SetOrderWindow(1);
		checkout.BuyItem(tempString, "Buy", tempItem, tempPrice, 1, OnUnlock);
	}

	/// <summary>
	/// On success the order id gets the active processor's name as prefix and the buyer's email is
	/// requested, continuing in OnRetrieveEmail. On failure the current processor is flagged for
	/// deactivation and paypalProcessor is flipped, so the next attempt uses the other one.
	/// </summary>
	void OnUnlock(bool success, object data)
	{
		if (success)
		{
			orderID = data.ToString();
			if (ToggleProcessors.paypalProcessor)
			{
				orderID = "PayPal " + orderID;
			}
			else
			{
				orderID = "Stripe " + orderID;
			}
			checkout.GetOrderEmail(data.ToString(), OnRetrieveEmail);
		}
		else
		{
			Debug.LogError(data.ToString());
			if (ToggleProcessors.paypalProcessor)
			{
				print("There was an error with PayPal. Please try again with Stripe.");
				ToggleProcessors.deactivatePaypal = true;
			}
			else
			{
				print("There was an error with Stripe. Please try again with PayPal.");
				ToggleProcessors.deactivateStripe = true;
			}
			ToggleProcessors.paypalProcessor = !ToggleProcessors.paypalProcessor;
		}
	}

	/// <summary>
	/// Registers the purchase with the server and derives the key code locally with
	/// generatePassword, using gameNameKEY for the licence, "Subscription" for the subscription and
	/// "PayPerPlay" for tokens, then saves email and key to PlayerPrefs. The licence and
	/// subscription set unlocked at once; tokens wait for PurchaseRegistration to set koins.
	/// </summary>
	void OnRetrieveEmail(bool success, object data)
	{
		if (success)
		{
			string email = data.ToString();
			StartCoroutine(PurchaseRegistration(email, unlockOptions[boughtItem].option));
			string keycode = "";
			if (boughtItem == 0)
			{
				keycode = generatePassword(email, gameNameKEY);
				unlocked = true;
			}
			if (boughtItem == 1)
			{
				keycode = generatePassword(email, "Subscription");
				unlocked = true;
			}
			if (boughtItem == 2)
			{
				keycode = generatePassword(email, "PayPerPlay");
			}
			PlayerPrefs.SetString("Email", email);
			PlayerPrefs.SetString("KeyCode", keycode);
			PlayerPrefs.Save();
		}
		else
		{
			Debug.LogError(data.ToString());
		}
	}
	/// <summary>
	/// Public wrapper that starts PurchaseRegistration; the coroutine reads orderID and boughtItem,
	/// so those should be set first.
	/// </summary>
	public void PrePurchaseRegistration(string email, string option)
	{
		StartCoroutine(PurchaseRegistration(email, option));
	}

	/// <summary>
	/// Posts the order with the device id, platform and a salted MD5 of the email. The reply
	/// becomes the expiration for a subscription (boughtItem 1) or is parsed with int.Parse as the
	/// token count (boughtItem 2); the panels are rebuilt whether the request succeeded or not.
	/// </summary>
	private IEnumerator PurchaseRegistration(string email, string option)
	{
		WWWForm form = new WWWForm();
		// Same salted MD5 form as the Hash field that VerifyPurchase sends.
		string hash = Md5.Md5Sum(email + "<HASH_SALT>");
		form.AddField("hash", hash);
		form.AddField("game", gameName);
		form.AddField("order", orderID);
		form.AddField("option", option);
		form.AddField("email", email);
		form.AddField("os", Application.platform.ToString());
		form.AddField("mac", SystemInfo.deviceUniqueIdentifier);
		using (UnityWebRequest purchase_post = UnityWebRequest.Post("https://www.tilegames.example/pppelmfhustyeurmnv/registerItem.php", form))
		{
			yield return purchase_post.SendWebRequest();
			if (purchase_post.result != UnityWebRequest.Result.Success)
			{
				Debug.Log("Error:" + purchase_post.error);
			}
			else
			{
				Debug.Log("Response: " + purchase_post.downloadHandler.text);
				if (boughtItem == 1)
				{
					expiration = purchase_post.downloadHandler.text;
				}
				if (boughtItem == 2)
				{
					koins = int.Parse(purchase_post.downloadHandler.text);
				}
			}
		}

		InitInterface();
		UpdateInterface();
	}

	/// <summary>
	/// Opens the store purchase dialog with the localized store price, falling back to the listed
	/// desktop price the same way UpdateInterface does.
	/// </summary>
	public void OnClickButtonUnibillLicense()
	{
		string priceMsg = Gley.EasyIAP.API.GetLocalizedPriceString(Gley.EasyIAP.ShopProductNames.MahJongGameLicense);
		if (priceMsg == "$0.01" || priceMsg == "-")
		{
			priceMsg = "US $" + unlockOptions[0].priceDesktop;
		}

		iapCheckout.OpenDialogPurchase(Gley.EasyIAP.ShopProductNames.MahJongGameLicense, LanguageManager.GetText("License"), LanguageManager.GetText("IAPurchLicense"), priceMsg);
		StartCoroutine(Analytiks.LogEvent("Purchase License"));
	}

	public void OnClickButtonUnibillToken()
	{
		string priceMsg = Gley.EasyIAP.API.GetLocalizedPriceString(Gley.EasyIAP.ShopProductNames.MahJongGameSessions);
		if (priceMsg == "$0.01" || priceMsg == "-")
		{
			priceMsg = "US $" + unlockOptions[2].priceDesktop;
		}

		iapCheckout.OpenDialogPurchase(Gley.EasyIAP.ShopProductNames.MahJongGameSessions, "10 " + LanguageManager.GetText("Tokens"), LanguageManager.GetText("IAPurchTokens"), priceMsg);
		StartCoroutine(Analytiks.LogEvent("Purchase Tokens"));
	}

	public void OnClickButtonUnibillSubscription()
	{
		string priceMsg = Gley.EasyIAP.API.GetLocalizedPriceString(Gley.EasyIAP.ShopProductNames.MahJongGameSubscription);
		if (priceMsg == "$0.01" || priceMsg == "-")
		{
			priceMsg = "US $" + unlockOptions[1].priceDesktop;
		}

		iapCheckout.OpenDialogPurchase(Gley.EasyIAP.ShopProductNames.MahJongGameSubscription, LanguageManager.GetText("Subscription"), LanguageManager.GetText("IAPurchSubscription"), priceMsg);
		StartCoroutine(Analytiks.LogEvent("Purchase Subscription"));
	}

	/// <summary>
	/// Restored products are handled in IAPCheckout.ProductRestored; the immediate UpdateInterface
	/// reflects only the state already set.
	/// </summary>
	public void OnClickButtonUnibillRestore()
	{
		Gley.EasyIAP.API.RestorePurchases(IAPCheckout.ProductRestored);
		UpdateInterface();
	}

	// OnClick
	public void OnClickButtonMessageOption()
	{
		// Runs Start again, which rebuilds the fallback options, resets the verify counter and
		// message, and downloads the prices again.
		Start();
	}

	// OnClick
	public void OnClickButtonUnlock()
	{

		// Clearing the message first means any message set below is new rather than left over.
		messageString = "";

		emailString = inputEmail.text;
		keycodeString = inputKeyCode.text;

		// Whitespace and line breaks are stripped from both fields, as generatePassword also
		// removes spaces and newlines before building a key.
		emailString = emailString.Trim();
		emailString = emailString.Replace(" ", "");
		emailString = emailString.Replace("\n", "");
		emailString = emailString.Replace("\r", "");
		keycodeString = keycodeString.Trim();
		keycodeString = keycodeString.Replace(" ", "");
		keycodeString = keycodeString.Replace("\n", "");
		keycodeString = keycodeString.Replace("\r", "");

		// Rejects emails shorter than 7 characters or lacking @, and keys under 30 characters;
		// generatePassword output has at least 35 characters, so this only screens out obvious
		// input.
		if (emailString.Length < 7 || !emailString.Contains("@") || keycodeString.Length < 30)
		{
			messageString = LanguageManager.GetText("AboutFillFields");
			return;
		}

		// The key is matched locally against all three kinds before any network call;
		// checkRegister then regenerates them to tell which kind it is.
		string passw = generatePassword(emailString, "Subscription");
		string passw1 = generatePassword(emailString, gameNameKEY);
		string passw2 = generatePassword(emailString, "PayPerPlay");
		if (passw1 != keycodeString && passw2 != keycodeString && passw != keycodeString)
		{
			messageString = LanguageManager.GetText("AboutInvalidCredentials");
			unlocked = false;
			return;
		}

		themacaddress = SystemInfo.deviceUniqueIdentifier;

		StartCoroutine(checkRegister());
	}

	// OnClick
	public void OnClickVerifyPurchase()
	{
		StartCoroutine(VerifyPurchase());
	}

	/// <summary>
	/// Asks the server whether this email has a purchase and, if so, fills the key field with the
	/// key generated locally, but only when the reply ends with the MD5 of that exact key;
	/// mismatches and unexpected replies become localized error messages.
	/// </summary>
	IEnumerator VerifyPurchase()
	{
		emailString = inputEmail.text;
		if (emailString == "" || emailString.Length < 7 || !emailString.Contains("@") || !emailString.Contains("."))
		{
			messageString = LanguageManager.GetText("AboutValidAddress");
			yield break;
		}

		// More than 9 attempts are refused; for example the 10th call passes with verifyTries 9
		// and raises it to 10, and the 11th call is refused.
		if (verifyTries > 9)
		{
			messageString = LanguageManager.GetText("AboutManyAttempts");
			yield break;
		}

		if (messageString != "")
		{
			messageString = messageString + "\n" + LanguageManager.GetText("AboutVerifying") + "...";
		}

		verifyTries = verifyTries + 1;
		// Keeps the counter positive if the increment wraps past the largest int.
		if (verifyTries < 0)
		{
			verifyTries = 1;
		}
		PlayerPrefs.SetInt("VT", verifyTries);

		string passw;

		WWWForm form = new WWWForm();
		form.AddField("id", "null");
		form.AddField("Game", gameNameKEY);
		form.AddField("Email", emailString);
		form.AddField("Hash", Md5.Md5Sum(emailString + "<HASH_SALT>"));

		using (UnityWebRequest check_post = UnityWebRequest.Post(datesaddress, form))
		{
			yield return check_post.SendWebRequest();
			if (check_post.result != UnityWebRequest.Result.Success)
			{
				messageString = LanguageManager.GetText("AboutInternetVerify");
			}
			else
			{
				if (check_post.downloadHandler.text.Contains("Error."))
				{
					// Error replies are matched by phrase after skipping their first 7 characters,
					// and each known phrase is mapped to a localized text; later matches overwrite
					// earlier ones, and an unknown phrase is shown as sent.
					messageString = check_post.downloadHandler.text.Substring(7);
					if (messageString.Contains("There is no purchase from this email address"))
					{
						messageString = LanguageManager.GetText("AboutEarlyVerification");
						// A reply saying no purchase exists does not count toward the attempt
						// limit in memory.
						verifyTries = verifyTries - 1;
					}
					if (messageString.Contains("A purchase from this email address was not made today"))
					{
						messageString = LanguageManager.GetText("AboutLateVerification");
					}
					if (messageString.Contains("Your subscription has expired"))
					{
						messageString = LanguageManager.GetText("AboutSubExpired");
					}
					if (messageString.Contains("Tokens for this email address were not added today"))
					{
						messageString = LanguageManager.GetText("AboutTokensLateVerification");
					}
					if (messageString.Contains("There is no purchase from this email address"))
					{
						messageString = LanguageManager.GetText("AboutNoPurchaseVerification");
					}
					if (messageString.Contains("There was an error verifying your purchase"))
					{
						messageString = LanguageManager.GetText("AboutError001");
					}
				}
				else if (check_post.downloadHandler.text.Contains("License Verified."))
				{
					// The offsets skip the fixed prefix and one separator: "License Verified." has
					// 17 characters, so Substring(18) is the key's MD5; the subscription and token
					// cases use 23 and 17 the same way.
					passw = generatePassword(emailString, gameNameKEY);
					if (check_post.downloadHandler.text.Substring(18) == Md5.Md5Sum(passw))
					{
						keycodeString = passw;
						inputKeyCode.text = passw;
						messageString = LanguageManager.GetText("AboutThanksUnlock");
					}
					else
					{
						messageString = LanguageManager.GetText("AboutError001");
					}
				}
				else if (check_post.downloadHandler.text.Contains("Subscription Verified."))
				{
					passw = generatePassword(emailString, "Subscription");
					if (check_post.downloadHandler.text.Substring(23) == Md5.Md5Sum(passw))
					{
						keycodeString = passw;
						inputKeyCode.text = passw;
						messageString = LanguageManager.GetText("AboutThanksUnlock");
					}
					else
					{
						messageString = LanguageManager.GetText("AboutError001");
					}
				}
				else if (check_post.downloadHandler.text.Contains("Tokens Verified."))
				{
					passw = generatePassword(emailString, "PayPerPlay");
					if (check_post.downloadHandler.text.Substring(17) == Md5.Md5Sum(passw))
					{
						keycodeString = passw;
						inputKeyCode.text = passw;
						messageString = LanguageManager.GetText("AboutThanksUnlock");
					}
					else
					{
						messageString = LanguageManager.GetText("AboutError001");
					}
				}
				else
				{
					// The reply matched none of the expected forms.
					messageString = LanguageManager.GetText("AboutError002");
				}
			}
		}
	}

	/// <summary>
	/// Binds a licence key to this device by posting game, platform, key and device id; the reply,
	/// or "Error" when the request fails, goes into theresult.
	/// </summary>
	private IEnumerator gameRegistration()
	{
		WWWForm form = new WWWForm();
		form.AddField("id", "null");
		form.AddField("Game", gameNameKEY);
		form.AddField("OS", theplatform);
		form.AddField("Key", keycodeString);
		form.AddField("MAC", themacaddress);
		using (UnityWebRequest registration_post = UnityWebRequest.Post("https://www.tilegames.example/" + "pppelmfhustyeurmnv" + "/" + "SQLMod" + ".php", form))
		{
			yield return registration_post.SendWebRequest();
			if (registration_post.result != UnityWebRequest.Result.Success)
			{
				messageString = LanguageManager.GetText("AboutInternetRegister");
				theresult = "Error";
			}
			else
			{
				theresult = registration_post.downloadHandler.text;
			}
		}
	}

	/// <summary>
	/// Token-key counterpart of gameRegistration, started by checkRegister when a token key is
	/// still unassigned.
	/// </summary>
	private IEnumerator PPPRegistration()
	{
		WWWForm form = new WWWForm();
		form.AddField("id", "null");
		form.AddField("OS", theplatform);
		form.AddField("Key", keycodeString);
		form.AddField("MAC", themacaddress);
		Debug.Log(theplatform + "  " + themacaddress);
		using (UnityWebRequest registration_post = UnityWebRequest.Post("https://www.tilegames.example/" + "pppelmfhustyeurmnv" + "/" + "PPPMod" + ".php", form))
		{
			yield return registration_post.SendWebRequest();
			if (registration_post.result != UnityWebRequest.Result.Success)
			{
				messageString = LanguageManager.GetText("AboutInternetFinish");
				theresult = "Error";
			}
			else
			{
				theresult = registration_post.downloadHandler.text;
			}
		}
	}


	/// <summary>
	/// Subscription-key counterpart of gameRegistration, started by checkRegister when a
	/// subscription key is still unassigned.
	/// </summary>
	private IEnumerator MSSRegistration()
	{
		WWWForm form = new WWWForm();
		form.AddField("id", "null");
		form.AddField("OS", theplatform);
		form.AddField("Key", keycodeString);
		form.AddField("MAC", themacaddress);
		using (UnityWebRequest registration_post = UnityWebRequest.Post("https://www.tilegames.example/" + "pppelmfhustyeurmnv" + "/" + "MSSMod" + ".php", form))
		{
			yield return registration_post.SendWebRequest();
			if (registration_post.result != UnityWebRequest.Result.Success)
			{
				messageString = LanguageManager.GetText("AboutInternetFinish");
				theresult = "Error";
			}
			else
			{
				theresult = registration_post.downloadHandler.text;
			}
		}
	}

	/// <summary>
	/// Works out the key's kind by regenerating it (subscription first, then tokens, otherwise
	/// licence) and asks that kind's endpoint which device the key is bound to. A reply equal to
	/// this device's id unlocks, "Unassigned" starts the matching registration coroutine and
	/// unlocks, an empty reply means the key is not registered, and any other id means another
	/// computer holds it. Successful outcomes save email and key to PlayerPrefs; the panels are
	/// rebuilt at the end.
	/// </summary>
	private IEnumerator checkRegister()
	{
		WWWForm checkForm;
		UnityWebRequest check_post;

		string passw;
		passw = generatePassword(emailString, "Subscription");
		string subscriptionExpiration = "";
		string subscriptionStatus = "";
		if (passw == keycodeString)
		{
			checkForm = new WWWForm();
			checkForm.AddField("id", "null");
			checkForm.AddField("Key", keycodeString);

			check_post = UnityWebRequest.Post(thesaddress, checkForm);
			yield return check_post.SendWebRequest();
			if (check_post.result != UnityWebRequest.Result.Success)
			{
				Debug.Log(check_post.error);
				messageString = LanguageManager.GetText("AboutInternetRegister");
				theresult = "Error";
			}
			else
			{
				Debug.Log(check_post.downloadHandler.text);
				theresult = check_post.downloadHandler.text;

				if (theresult != null && theresult != "")
				{
					// Replies are split on '>' after removing "<br": piece 1 is the bound device
					// id or Unassigned, piece 2 the expiration and piece 3 the status. For example
					// "a<br>B<br>C<br>D" becomes "a>B>C>D" and splits into a, B, C and D.
					theresult = theresult.Replace("<br", "");
					string[] hresult = theresult.Split('>');
					theresult = hresult[1];
					subscriptionExpiration = hresult[2];
					subscriptionStatus = hresult[3];
				}
			}
			check_post.Dispose();
			// A null reply gets one retry after two seconds before the outcome is judged.
			if (theresult == null)
			{
				yield return new WaitForSeconds(2.0F);
				check_post = UnityWebRequest.Post(thesaddress, checkForm);
				yield return check_post.SendWebRequest();
				if (check_post.result != UnityWebRequest.Result.Success)
				{
					messageString = LanguageManager.GetText("AboutInternetRegister");
					theresult = "Error";
				}
				else
				{
					theresult = check_post.downloadHandler.text;

					if (theresult != null && theresult != "")
					{
						theresult = theresult.Replace("<br", "");
						string[] hresult = theresult.Split('>');
						theresult = hresult[1];
						subscriptionExpiration = hresult[2];
						subscriptionStatus = hresult[3];
					}
				}
				check_post.Dispose();
			}

			if (theresult == null)
			{
				messageString = LanguageManager.GetText("AboutPleaseWait");
			}
			if (theresult == "")
			{
				messageString = LanguageManager.GetText("AboutNotRegistered");
			}

			// An EXPIRED status is checked before the binding, so an expired subscription does not
			// unlock here even when the key is bound to this device.
			if (subscriptionStatus == "EXPIRED")
			{
				messageString = LanguageManager.GetText("AboutSubExpired");
			}
			else
			{
				if (theresult == "Unassigned")
				{
					StartCoroutine(MSSRegistration());
					if (theresult != "Error")
					{
						unlocked = true;
						expiration = subscriptionExpiration;
						PlayerPrefs.SetString("Email", emailString);
						PlayerPrefs.SetString("KeyCode", keycodeString);
						PlayerPrefs.Save();
					}
				}

				if (theresult == SystemInfo.deviceUniqueIdentifier)
				{
					unlocked = true;
					expiration = subscriptionExpiration;
					PlayerPrefs.SetString("Email", emailString);
					PlayerPrefs.SetString("KeyCode", keycodeString);
					PlayerPrefs.Save();
				}
			}
			// Any other non-empty reply is taken to be a different device holding the key.
			if (theresult != "Error" && theresult != null && theresult != SystemInfo.deviceUniqueIdentifier && theresult != "" && theresult != "Unassigned")
			{
				messageString = LanguageManager.GetText("AboutAnotherComputer");
			}
		}
		else
		{
			// Token keys: koins is cleared first and then set from piece 2 of the reply once the
			// key is bound here; a count below 1 reports the tokens as used up and leaves koins at
			// 0.
			string passw1 = generatePassword(emailString, "PayPerPlay");
			int tokens = 0;
			if (passw1 == keycodeString)
			{
				koins = 0;
				checkForm = new WWWForm();
				checkForm.AddField("id", "null");
				checkForm.AddField("Key", keycodeString);

				check_post = UnityWebRequest.Post(thepaddress, checkForm);
				yield return check_post.SendWebRequest();
				if (check_post.result != UnityWebRequest.Result.Success)
				{
					Debug.Log(check_post.error);
					messageString = LanguageManager.GetText("AboutInternetRegister");
					theresult = "Error";
				}
				else
				{
					theresult = check_post.downloadHandler.text;
					Debug.Log(theresult);
					if (theresult != null && theresult != "")
					{
						theresult = theresult.Replace("<br", "");
						string[] hresult = theresult.Split('>');
						theresult = hresult[1];
						tokens = int.Parse(hresult[2]);
					}
				}
				check_post.Dispose();
				if (theresult == null)
				{
					yield return new WaitForSeconds(2.0F);
					check_post = UnityWebRequest.Post(thepaddress, checkForm);
					yield return check_post.SendWebRequest();
					if (check_post.result != UnityWebRequest.Result.Success)
					{
						Debug.Log(check_post.error);
						messageString = LanguageManager.GetText("AboutInternetRegister");
						theresult = "Error";
					}
					else
					{
						theresult = check_post.downloadHandler.text;
						if (theresult != null && theresult != "")
						{
							theresult = theresult.Replace("<br", "");
							string[] hresult = theresult.Split('>');
							theresult = hresult[1];
							tokens = int.Parse(hresult[2]);
						}
					}
					check_post.Dispose();
				}

				if (theresult == null)
				{
					messageString = LanguageManager.GetText("AboutPleaseWait");
				}
				if (theresult == "")
				{
					messageString = LanguageManager.GetText("AboutNotRegistered");
				}
				if (theresult == "Unassigned")
				{
					StartCoroutine(PPPRegistration());
					if (theresult != "Error")
					{
						unlocked = false;
						koins = tokens;
						PlayerPrefs.SetString("Email", emailString);
						PlayerPrefs.SetString("KeyCode", keycodeString);
						PlayerPrefs.Save();
						if (tokens < 1)
						{
							messageString = LanguageManager.GetText("AboutCoinsFinished");
							koins = 0;
						}
					}
				}
				if (theresult == SystemInfo.deviceUniqueIdentifier)
				{
					Debug.Log("6");
					unlocked = false;
					koins = tokens;
					PlayerPrefs.SetString("Email", emailString);
					PlayerPrefs.SetString("KeyCode", keycodeString);
					PlayerPrefs.Save();
					if (tokens < 1)
					{
						messageString = LanguageManager.GetText("AboutCoinsFinished");
						koins = 0;
					}
				}
				if (theresult != "Error" && theresult != null && theresult != SystemInfo.deviceUniqueIdentifier && theresult != "" && theresult != "Unassigned")
				{
					messageString = LanguageManager.GetText("AboutAnotherComputer");
				}
			}
			else
			{
				// Licence keys: this request also sends the game key name, and its reply is
				// compared whole, without splitting.
				checkForm = new WWWForm();
				checkForm.AddField("id", "null");
				checkForm.AddField("Game", gameNameKEY);
				checkForm.AddField("Key", keycodeString);

				check_post = UnityWebRequest.Post(themaddress, checkForm);
				yield return check_post.SendWebRequest();
				if (check_post.result != UnityWebRequest.Result.Success)
				{
					messageString = LanguageManager.GetText("AboutInternetRegister");
					theresult = "Error";
				}
				else
				{
					theresult = check_post.downloadHandler.text;
				}
				check_post.Dispose();
				if (theresult == null)
				{
					yield return new WaitForSeconds(2.0F);
					check_post = UnityWebRequest.Post(themaddress, checkForm);
					yield return check_post.SendWebRequest();
					if (check_post.result != UnityWebRequest.Result.Success)
					{
						messageString = LanguageManager.GetText("AboutInternetRegister");
						theresult = "Error";
					}
					else
					{
						theresult = check_post.downloadHandler.text;
					}
					check_post.Dispose();
				}

				if (theresult == null)
				{
					print(theresult);
					messageString = LanguageManager.GetText("AboutPleaseWait");
				}
				if (theresult == "")
				{
					messageString = LanguageManager.GetText("AboutNotRegistered");
				}
				if (theresult == "Unassigned")
				{
					StartCoroutine(gameRegistration());
					if (theresult != "Error")
					{
						unlocked = true;
						PlayerPrefs.SetString("Email", emailString);
						PlayerPrefs.SetString("KeyCode", keycodeString);
						PlayerPrefs.Save();
					}
				}
				if (theresult == SystemInfo.deviceUniqueIdentifier)
				{
					unlocked = true;
					PlayerPrefs.SetString("Email", emailString);
					PlayerPrefs.SetString("KeyCode", keycodeString);
					PlayerPrefs.Save();
				}
				if (theresult != "Error" && theresult != null && theresult != SystemInfo.deviceUniqueIdentifier && theresult != "" && theresult != "Unassigned")
				{
					messageString = LanguageManager.GetText("AboutAnotherComputer");
				}
			}
		}

		checkForm = null;
		check_post = null;
		InitInterface();
		UpdateInterface();
	}


	/// <summary>
	/// Derives a deterministic key code from an email and a keyword with whitespace removed: it
	/// samples characters of both, maps each through its AsciiChars position and its place in the
	/// sample, trims and rearranges the result, puts the sum of the name's table positions in
	/// front, replaces the last character with the keyword's sum and groups the output with dashes.
	/// Purchase, verify and unlock paths all compare against its output, so any change here changes
	/// every key it produces.
	/// </summary>
	public static string generatePassword(string theName, string theKeyword)
	{
		string theString = "";
		theKeyword = theKeyword.Replace(" ", "");
		theKeyword = theKeyword.Replace("\n", "");
		theKeyword = theKeyword.Replace("\t", "");

		theName = theName.Replace(" ", "");
		theName = theName.Replace("\n", "");
		theName = theName.Replace("\t", "");

		// Interleaves keyword characters from both ends; for keyword "abcdef" the loop appends f,
		// a, e, b, d, c, so the keyword needs at least 3 characters.
		for (int i = 0; i < 3; i++)
		{
			theString = theString + theKeyword.Substring(theKeyword.Length - i - 1, 1) + theKeyword.Substring(i, 1);
		}
		theString = theString + theName.Substring(1, 1);
		theString = theString + theName.Substring(0, 1);
		theString = theString + theName.Substring(2, 1);
		theString = theString + theName.Substring(theName.Length - 6, 1);
		theString = theString + theName.Substring(theName.Length - 5, 1);
		theString = theString + theName.Substring(theName.Length - 7, 1);

		int temporalCounter = 0;
		string secondString = "";
		// Each of the 12 sampled characters is mapped using its table position p and its 1-based
		// place n: p below 82 adds the number p + 24n, with a dash after places 2 and 3; otherwise
		// it adds a shifted table character plus n(39 - n), or the number n(35 - n) + p when the
		// shifted index passes 122. A character missing from the table has p of -1 and takes the
		// numeric branch.
		foreach (char c in theString)
		{
			temporalCounter = temporalCounter + 1;
			// Positions above 99 first add one extra table character, shifted back by n, or taken
			// from index 3n + 80 when that index is above 95, which holds from n of 6 on.
			if ((AsciiChars.IndexOf(c) > 99))
			{
				{
					if ((AsciiChars.IndexOf(c) - temporalCounter > 97) && ((AsciiChars.IndexOf(c) - temporalCounter < 123)))
					{
						secondString = secondString + AsciiChars[AsciiChars.IndexOf(c) - temporalCounter].ToString();
					}
					else if (temporalCounter + 2 * temporalCounter + 80 > 95)
					{
						secondString = secondString + AsciiChars[temporalCounter + 2 * temporalCounter + 80].ToString();
					}
				}
			}
			if (((AsciiChars.IndexOf(c) < 82)))
			{
				secondString = secondString + (AsciiChars.IndexOf(c) + temporalCounter * 24).ToString();
				if ((temporalCounter == 2) || (temporalCounter == 3))
				{
					secondString = secondString + "-";
				}
			}
			else
			{
				if (AsciiChars.IndexOf(c) + temporalCounter * 2 + 6 < 123)
				{
					secondString = secondString + AsciiChars[AsciiChars.IndexOf(c) + temporalCounter * 2 + 6].ToString() + (temporalCounter * (39 - temporalCounter)).ToString();
				}
				else
				{
					secondString = secondString + (temporalCounter * (35 - temporalCounter) + AsciiChars.IndexOf(c)).ToString();
				}
			}
		}
		// A trailing dash or space is dropped before the cuts below.
		if ((secondString[secondString.Length - 1] == '-') || (secondString[secondString.Length - 1] == ' '))
		{
			secondString = secondString.Substring(0, secondString.Length - 1);
		}

		// Removes the 5 characters just before the last 7, then the 7 characters at indices 6 to
		// 12, and replaces spaces with H and the digit 5 with W.
		secondString = (secondString).Substring(0, secondString.Length - 12) + (secondString).Substring(secondString.Length - 7, 7);
		secondString = (secondString).Substring(0, 6) + (secondString).Substring(13, secondString.Length - 13);
		secondString = (secondString).Replace(" ", "H");
		secondString = (secondString).Replace("5", "W");
		int temporalNumber2 = 0;

		string atemporal = theName;
		foreach (char c in atemporal)
		{
			temporalNumber2 = temporalNumber2 + AsciiChars.IndexOf(c);
		}
		// The first character is replaced by the sum of the name's table positions, so the key
		// starts with a number that may be several digits long.
		secondString = temporalNumber2.ToString() + (secondString).Substring(1, secondString.Length - 1);

		temporalNumber2 = 0;
		atemporal = theKeyword;
		foreach (char c in atemporal)
		{
			temporalNumber2 = temporalNumber2 + AsciiChars.IndexOf(c);
		}
		// The last character is replaced by the sum of the keyword's table positions.
		atemporal = secondString.Substring(0, secondString.Length - 1);
		secondString = atemporal + temporalNumber2.ToString();

		// Cuts the text into groups of six, dropping the characters at indices 6, 13, 20, 27 and
		// 34, joining the groups with dashes and keeping everything from index 35; the text needs
		// at least 35 characters here, and the result is capped at 41.
		secondString = (secondString).Substring(0, 6) + "-" + (secondString).Substring(7, 6) + "-" + (secondString).Substring(14, 6) + "-" + (secondString).Substring(21, 6) + "-" + (secondString).Substring(28, 6) + "-" + (secondString).Substring(35);
		if (secondString.Length > 41)
		{
			secondString = (secondString).Substring(0, 41);
		}
		return secondString;
	}

	/// <summary>
	/// Reports whether any element equals the word, scanning the whole array even after a match.
	/// </summary>
	private bool Containss(string[] arreglo, string palabra)
	{
		bool respuesta = false;
		for (int i = 0; i < arreglo.Length; i++)
		{
			if (arreglo[i] == palabra)
			{
				respuesta = true;
			}
		}
		return respuesta;
	}
}
