/*
 * Keeps a payment-processor Toggle's label colour in step with its state, and for the toggle
 * marked with paypalFlag also publishes that state in the static paypalProcessor, which
 * quabeTixCheckout polls to choose PayPal or Stripe.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleProcessors : MonoBehaviour
{
    public bool paypalFlag;
    public static bool deactivateStripe;
    public static bool deactivatePaypal;
    public static bool paypalProcessor;

    // Start is called before the first frame update
    void Start()
    {
       // Start changes the toggles only when PayPal is already selected: the PayPal toggle goes on
       // and the others go off.
       if(paypalProcessor)
       {
           if(paypalFlag)
           {
               gameObject.GetComponent<Toggle>().isOn = true;
               gameObject.GetComponentInChildren<Text>().color = Color.black;
           }
           else
           {
               gameObject.GetComponent<Toggle>().isOn = false;
               gameObject.GetComponentInChildren<Text>().color = Color.white;
           }
       }
    }

    public void OnUpdate()
    {
        if(gameObject.GetComponent<Toggle>().isOn)
        {
            gameObject.GetComponentInChildren<Text>().color = Color.black;
        }
        else
        {
            gameObject.GetComponentInChildren<Text>().color = Color.white;
        }
       
        if(paypalFlag)
        {
            // Only the flagged toggle writes the shared choice; the other toggles only change
            // colour.
            paypalProcessor = gameObject.GetComponent<Toggle>().isOn;
        }
    }
}
