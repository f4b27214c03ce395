/*
 * Runs in-app purchases through Gley.EasyIAP and reports their results to UIAbout through static
 * fields. Start copies the scene references into statics, hides the purchase window and starts
 * store initialization; the static InitializationComplete, ProductBought and ProductRestored
 * callbacks can reach the UI only through those statics. OpenDialogPurchase shows the price prompt
 * and wires the Buy button to the purchase call. The initialization and purchase callbacks and the
 * cancel path all set UIAbout.updateInterface afterwards so the interface refreshes.
 */
using System.Collections.Generic;
using Gley.EasyIAP;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class IAPCheckout : MonoBehaviour
{
   public UIAbout uiAbout;
   /// <summary>
   /// Static copy of uiAbout, set in Start; ProductBought needs it to call PrePurchaseRegistration.
   /// </summary>
   public static UIAbout uiAboutStatic;
   public GameObject iapDialogWindow;
   public static GameObject iapDialogWindowStatic;
   public Text iapDialogBody;
   public Button iapDialogBuyButton;
   public Text iapDialogBuyButtonText;
   public Text iapDialogCancelButtonText;

   /// <summary>
   /// Set true only by a successful initialization; iapProducts stays null until then.
   /// </summary>
   public static bool iapReady;
   public static List<string> iapProducts;

    void Start()
    {
        if(uiAbout)
        {
            uiAboutStatic = uiAbout;
        }
        if (iapDialogWindow)
        {
            iapDialogWindow.SetActive(false);
        }
        
        Gley.EasyIAP.API.Initialize(InitializationComplete);
        iapDialogWindowStatic = iapDialogWindow;
        if (iapDialogBuyButtonText) 
        {
            iapDialogBuyButtonText.text = LanguageManager.GetText("Buy Now");
        }
        if(iapDialogCancelButtonText)
        {
            iapDialogCancelButtonText.text = LanguageManager.GetText("Cancel");
        }
    }

    //callback function for Initialize
    public static void InitializationComplete(Gley.EasyIAP.IAPOperationStatus status, string message, List<StoreProduct> shopProducts)
    {
        if (status == IAPOperationStatus.Success)
        {
            iapReady = true;
            // Rebuilt on each successful initialization, holding the name of every product the
            // store returned.
            iapProducts = new List<string>();
            for (int i = 0; i < shopProducts.Count; i++)
            {
                iapProducts.Add(shopProducts[i].productName);
                //product that gives the player the ability to change items
                if (shopProducts[i].productName == "MahJongGameLicense")
                {
                    // The license unlocks only when the store reports it as active; an inactive
                    // entry leaves UIAbout.unlocked unchanged.
                    if (shopProducts[i].active)
                    {
                        UIAbout.unlocked = true;
                    }
                }
            }

        }
        else
        {
            //Handle error
            Debug.Log("Error occurred: " + message);
        }
        UIAbout.updateInterface = true;
    }

    //open the dialog with the purchase offering
    public void OpenDialogPurchase(ShopProductNames productID, string localizedName,string localizedMessage, string backupPrice) 
    {
        iapDialogWindow.SetActive(true);
        string displayText = LanguageManager.GetText("PayInitialPromptIAP");
        string price = Gley.EasyIAP.API.GetLocalizedPriceString(productID);
        // GPlay console set to USD unlocked when price is 0.01
        if (price=="$0.01" || price=="-") 
        {
          price = backupPrice;
        }
        // displayText is used as a format string, with {0} receiving the product name and {1} the
        // price.
        iapDialogBody.text = string.Format(displayText, localizedName, price);
        // Clearing old listeners keeps repeated openings from stacking handlers, which would
        // otherwise start one purchase per opening on a single click.
        iapDialogBuyButton.onClick.RemoveAllListeners();
        iapDialogBuyButton.onClick.AddListener(delegate { 
            // The body switches to localizedMessage as soon as Buy is pressed, before the store
            // answers.
            iapDialogBody.text = localizedMessage;
            API.BuyProduct(productID, ProductBought); });
    }

   public static  void ProductBought(IAPOperationStatus status, string message, StoreProduct product)
    {
        if (status == IAPOperationStatus.Success)
        {
            if (product.productName == "MahJongGameLicense")
            {
                UIAbout.unlocked = true;
            }
            if (product.productName == "MahJongGameSessions")
            {
                // A session purchase adds 10 koins, stores the device identifier under "Email" and
                // a password derived from it under "KeyCode", and saves PlayerPrefs before
                // registration.
                UIAbout.koins = UIAbout.koins+10;
                string email = SystemInfo.deviceUniqueIdentifier;
                PlayerPrefs.SetString("Email", email);
                string newpass = UIAbout.generatePassword(email, "PayPerPlay");
                PlayerPrefs.SetString("KeyCode", newpass);
                PlayerPrefs.Save();
                UIAbout.boughtItem = 2;
                UIAbout.orderID = "IAP Purchase";
                // Each store check overwrites "IAP Purchase"; any other store value keeps that
                // default.
                if(UIAbout.appStore == AppStore.MacAppStore){UIAbout.orderID = "Mac AppStore";}
                if(UIAbout.appStore == AppStore.iOSAppStore){UIAbout.orderID = "IOS AppStore";}
                if(UIAbout.appStore == AppStore.Google){UIAbout.orderID = "Google Play Store";}
                if(UIAbout.appStore == AppStore.Amazon){UIAbout.orderID = "Anazon Store";}
                if(UIAbout.appStore == AppStore.WindowsStore){UIAbout.orderID = "Windows Store";}

                // Depends on Start having run with uiAbout assigned, since uiAboutStatic is set
                // only there.
                uiAboutStatic.PrePurchaseRegistration(email,"Tokens");
            }
            Debug.Log("Product Bought: " + message);
            UIAbout.messageString = "";
        }
        else
        {
            //Handle error
            Debug.Log("Error Occurred: " + message);
            // Failure leaves the store message in UIAbout.messageString for display; success
            // clears it.
            UIAbout.messageString = message;
        }
        // The window closes on both outcomes.
        iapDialogWindowStatic.SetActive(false);
        UIAbout.updateInterface = true;
    }

    /// <summary>
    /// Same flow as ProductBought, but only the license product has an effect here; a restored
    /// session product adds nothing.
    /// </summary>
    public static  void ProductRestored(IAPOperationStatus status, string message, StoreProduct product)
    {
        if (status == IAPOperationStatus.Success)
        {
            if (product.productName == "MahJongGameLicense")
            {
                UIAbout.unlocked = true;
            }
            Debug.Log("Product Restored: " + message);
            UIAbout.messageString = "";
        }
        else
        {
            //Handle error
            Debug.Log("Error Occurred: " + message);
            UIAbout.messageString = message;
        }
        iapDialogWindowStatic.SetActive(false);
        UIAbout.updateInterface = true;
    }

    public void OnButtonCancel() 
    {
        iapDialogWindow.SetActive(false);
        UIAbout.updateInterface = true;
    }
}
