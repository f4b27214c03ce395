// Stand-in for NetCheckout's Checkout: creates an order through its client, shows the scene's
// order window for it, opens the payment page on Buy and polls the order until it is paid.
using System.Collections;
using UnityEngine;

namespace NetCheckout
{
#pragma warning disable CS8981 // NetCheckout's own lower-case name
    public delegate void action(bool success, object data);
#pragma warning restore CS8981

    public enum PaymentPeriod { day, week, month, year }

    public class OrderWindowConfig
    {
        public string header;
        public string buttonTitle;
        public int prefabIndex;
        public Sprite sprite;
    }

    public class MessageConfig
    {
        public OrderWindowConfig orderWindow = new OrderWindowConfig();
    }

    public class Checkout
    {
        // Inactive root prefabs holding a Window, supplied by the scene.
        public static GameObject[] windowPrefabs;
        static GameObject shown;

        public ICheckoutClient client;
        public MessageConfig MessageConfig { get; set; } = new MessageConfig();

        public Checkout(ICheckoutClient client)
        {
            this.client = client;
        }

        public void Buy(string name, string price, int quantity, action onComplete)
        {
            string orderId = client.CreateOrder(name, price, quantity);
            OrderWindowConfig config = MessageConfig.orderWindow;
            if (shown) Object.Destroy(shown);
            shown = Object.Instantiate(windowPrefabs[config.prefabIndex]);
            shown.SetActive(true);
            Window window = shown.GetComponentInChildren<Window>();
            window.SetHeader(string.IsNullOrEmpty(config.header) ? "Confirm Purchase" : config.header);
            window.SetBody(name + "\n" + price);
            window.SetImage(config.sprite);
            window.SetButton(string.IsNullOrEmpty(config.buttonTitle) ? "Buy" : config.buttonTitle,
                () => OnBuyPressed(window, orderId, onComplete));
        }

        void OnBuyPressed(Window window, string orderId, action onComplete)
        {
            Application.OpenURL(client.GetPaymentUrl(orderId));
            window.SetHeader("Waiting for your payment...");
            window.StartCoroutine(WaitForPayment(window, orderId, onComplete));
        }

        IEnumerator WaitForPayment(Window window, string orderId, action onComplete)
        {
            while (true)
            {
                yield return new WaitForSeconds(1f);
                Order order = client.GetOrder(orderId);
                if (order == null)
                {
                    onComplete?.Invoke(false, "Order " + orderId + " not found");
                    yield break;
                }
                if (order.expired) yield break;
                if (order.paid)
                {
                    window.SetHeader("Purchase Complete");
                    window.SetButtonActive(true);
                    window.SetButton("OK", null);
                    onComplete?.Invoke(true, orderId);
                    yield break;
                }
            }
        }

        public void GetOrderData(string orderId, action onComplete)
        {
            client.GetOrderData(orderId, onComplete);
        }

        public void GetOrderEmail(string orderId, action onComplete)
        {
            client.GetOrderEmail(orderId, onComplete);
        }
    }
}
