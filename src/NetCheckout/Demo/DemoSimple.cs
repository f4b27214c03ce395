/*
 * On Start, calls StripeClient.Buy for one "My Item" priced as the text "4.99".
 */
using UnityEngine;

namespace NetCheckout.Demo
{
    public class DemoSimple : MonoBehaviour
    {
        void Start()
        {
            StripeClient.Buy("My Item", "4.99", 1);
        }

        void Update()
        {

        }
    }
}
