/*
 * Holds inspector-set data for one demo plan; period defaults to PaymentPeriod.month and intervals
 * to 1.
 */
using UnityEngine;

namespace NetCheckout.Demo
{
    public class DemoPlan : MonoBehaviour
    {
        public string name;
        public string price;
        public int quantity;
        public PaymentPeriod period = PaymentPeriod.month;
        public int intervals = 1;

        void Start()
        {
        }
    }
}
