using UnityEngine;
using NetCheckout;
using Gley.EasyIAP;

// Handle Buy Buttons of Specific Ba'Kno
public class quabeTixCheckout : MonoBehaviour
{

  // declare the Checkout object
  static Checkout checkout;
  bool prevPaypalProcessor;

  string theader;
  string tname;
  string tprice;
  int tquantity;
  string tbuttonTitle;
  action tonComplete;

  void Awake()
  {
    // instantiate the checkout object with the selected payment processor Stripe or Paypal
    checkout = new Checkout(new StripeClient());
  }

  #region Public Methods

  public static void CancelOrder()
  {
      if (checkout != null) checkout.client.ExpireOrder();
  }

  void Update()
  {
     if (ToggleProcessors.paypalProcessor != prevPaypalProcessor)
     {
         ICheckoutClient client;
         if (ToggleProcessors.paypalProcessor == true)
         {
             client = new PayPalClient();
         }
         else
         {
             client = new StripeClient();
         }
         checkout = new Checkout(client);
         SetOrderWindowHeader(theader);
         SetOrderWindowButton(tbuttonTitle);
         checkout.Buy(tname, tprice, tquantity, tonComplete);
     }
     prevPaypalProcessor = ToggleProcessors.paypalProcessor;
  }

  // you should call this method to purchase an item
  // the checkout will create an order and send it to the server to create a payment intent

  public void BuyItem(string header, string buttonTitle, string name, string price, int quantity, action onComplete)
  {
         theader = header;
         tname = name;
         tprice = price;
         tquantity = quantity;
         tonComplete = onComplete;
         tbuttonTitle = buttonTitle;
       SetOrderWindowHeader(header);
       SetOrderWindowButton(tbuttonTitle);
       checkout.Buy(name, price, quantity, onComplete);
  }

  

  // you can get the order details by passing any one of the order ids you already have
  // this method will call the onComplete callback with the result

  public void GetOrderData(string orderId, action onComplete)
  {
    checkout.GetOrderData(orderId, (success, data) => {
      if (onComplete != null) {
        onComplete(success, data);
      }
    });
  }

  // you can get the order's email address by passing any one of the order ids you already have
  // this method will call the onComplete callback with the result

  public void GetOrderEmail(string orderId, action onComplete)
  {
    checkout.GetOrderEmail(orderId, (success, data) => {
      if (onComplete != null) {
        onComplete(success, data);
      }
    });
  }

  // customize the order window header text at runtime
  public void SetOrderWindowHeader(string text)
  {
    // we retrieve the current message config
    var newMessageConfig = checkout.MessageConfig;
    // we modify the orderWindow header field
    newMessageConfig.orderWindow.header = text;
    // we feed the new config back to the message config
    checkout.MessageConfig = newMessageConfig;
  }

  // customize the order window button text at runtime
  public void SetOrderWindowButton(string text)
  {
      // we retrieve the current message config
      var newMessageConfig = checkout.MessageConfig;
      // we modify the orderWindow button title field
      newMessageConfig.orderWindow.buttonTitle = LanguageManager.GetText(text);
      // we feed the new config back to the message config
      checkout.MessageConfig = newMessageConfig;
  }

  // customize the order window image
  public void SetOrderWindowImage(int windowIndex,Sprite sprite){
    // we retrieve the current message config
    var newMessageConfig = checkout.MessageConfig;
    // we modify the orderWindow prefab index and sprite
    newMessageConfig.orderWindow.prefabIndex = windowIndex;
    newMessageConfig.orderWindow.sprite = sprite;
  }

  // switch between available order windows by their index
  public void SetOrderWindow(int windowIndex)
  {
    checkout.MessageConfig.orderWindow.prefabIndex = windowIndex;
  }

  #endregion

}
