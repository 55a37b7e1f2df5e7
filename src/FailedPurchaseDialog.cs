using UnityEngine;

/**
 * Dialog message when a purchase fails IOS.
 * 
 */
public class FailedPurchaseDialog : MonoBehaviour {

    public FreeVersionAdModule adModule;

    public void Btn_OK_Pressed()
    {
        gameObject.SetActive(false);
    }

    public void Btn_EarnCoinsNow_Pressed()
    {
        // adModule must be assigned; the dialog hides after the request.
        adModule.IWantToEarnCoins();
        gameObject.SetActive(false);
    }
}
