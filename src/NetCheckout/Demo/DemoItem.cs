/*
 * Holds inspector-set data for one demo item, with its price stored as text.
 */
using UnityEngine;
using NetCheckout;

namespace NetCheckout.Demo
{
    public class DemoItem : MonoBehaviour
    {
        public string name;
        public string price;
        public int quantity;
        public Sprite icon;

        void Start()
        {
        }
    }
}
