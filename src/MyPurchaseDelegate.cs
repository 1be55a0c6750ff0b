/*
 * Registers itself on Awake as the purchase delegate and forwards purchase and restore requests to
 * the same SDK class. When one specific product ID completes, it enables premium. The
 * initialization and failure callbacks do nothing.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class MyPurchaseDelegate : MonoBehaviour, IPurchaseDelegate
{

	// Use this for initialization
	void Awake()
    {
        VoodooSauce.RegisterPurchaseDelegate(this);
    }

    #region  IPurchaseDelegate implementation

    public void Purchase(string productID)
    {
        VoodooSauce.Purchase(productID);
    }

    // Restores last transaction on IOS
    public void RestorePurchases()
    {
        VoodooSauce.RestorePurchases();
    }

    public void OnPurchaseComplete(string productId)
    {
        if(productId == "io.voodoo.goplane1.noads")
        {
            VoodooSauce.EnablePremium();
        }

        // Buttons are refreshed after every completed purchase, not only the premium one.
        UIManager.Instance.RefreshButtons();
    }

    public void OnInitializeFailure(InitializationFailureReason reason)
    {

    }

    public void OnPurchaseFailure(string productId, PurchaseFailureReason reason)
    {

    }

    public void OnInitializeSuccess()
    {

    }

    #endregion
}
