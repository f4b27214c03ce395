// Stand-in for NetCheckout's payment clients (ICheckoutClient, StripeClient, PayPalClient):
// orders get made-up ids and payment pages under .example and are never paid here.
// Test-only switch: Orders.all[id].paid (and .email); nothing in the stand-in sets them.
using System.Collections.Generic;

namespace NetCheckout
{
    public class Order
    {
        public string id, name, price, paymentUrl, email;
        public int quantity;
        public bool paid, expired;
    }

    public static class Orders
    {
        public static Dictionary<string, Order> all = new Dictionary<string, Order>();
    }

    public interface ICheckoutClient
    {
        string CreateOrder(string name, string price, int quantity);
        string GetPaymentUrl(string orderId);
        Order GetOrder(string orderId);
        void GetOrderData(string orderId, action onComplete);
        void GetOrderEmail(string orderId, action onComplete);
        void ExpireOrder();
    }

    public abstract class BillingClient : ICheckoutClient
    {
        readonly string idPrefix, payPage;
        string current;

        protected BillingClient(string idPrefix, string payPage)
        {
            this.idPrefix = idPrefix;
            this.payPage = payPage;
        }

        public string CreateOrder(string name, string price, int quantity)
        {
            string id = idPrefix + System.Guid.NewGuid().ToString("N").Substring(0, 16);
            Orders.all[id] = new Order { id = id, name = name, price = price, quantity = quantity, paymentUrl = payPage + id };
            current = id;
            return id;
        }

        public string GetPaymentUrl(string orderId)
        {
            Order order = GetOrder(orderId);
            return order == null ? null : order.paymentUrl;
        }

        public Order GetOrder(string orderId)
        {
            Order order;
            return orderId != null && Orders.all.TryGetValue(orderId, out order) ? order : null;
        }

        public void GetOrderData(string orderId, action onComplete)
        {
            Order order = GetOrder(orderId);
            if (order != null && order.paid) onComplete?.Invoke(true, order);
            else onComplete?.Invoke(false, "Order " + orderId + " is not paid");
        }

        public void GetOrderEmail(string orderId, action onComplete)
        {
            Order order = GetOrder(orderId);
            if (order != null && order.paid) onComplete?.Invoke(true, order.email);
            else onComplete?.Invoke(false, "Order " + orderId + " is not paid");
        }

        public void ExpireOrder()
        {
            Order order = GetOrder(current);
            if (order != null) order.expired = true;
        }
    }

    public class StripeClient : BillingClient
    {
        public StripeClient() : base("cs_", "https://checkout.stripe.example/pay/") { }

        public static void Buy(string name, string price, int quantity)
        {
            new Checkout(new StripeClient()).Buy(name, price, quantity, null);
        }
    }

    public class PayPalClient : BillingClient
    {
        public PayPalClient() : base("PAY-", "https://www.paypal.example/checkoutnow?token=") { }
    }
}
