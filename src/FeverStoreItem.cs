/*
 * One fever shop entry. Bought hides every object in unlockObjects and NotBought shows them.
 * TryToBought selects the fever mode if it is owned, or asks Features to buy it at this item's
 * price, using the ID given by Init.
 */
using UnityEngine;

public class FeverStoreItem : MonoBehaviour
{
    public GameObject[] unlockObjects;
    public int price;

    public TMPro.TextMeshProUGUI priceText;

    bool isBought;
    int feverID;

    public void Init(int ID)
    {
        feverID = ID;
        priceText.text = "x" + price;
    }

    public void Bought()
    {
        foreach (var item in unlockObjects)
        {
            item.SetActive(false);
        }

        isBought = true;
    }

    public void NotBought()
    {
        foreach (var item in unlockObjects)
        {
            item.SetActive(true);
        }

        isBought = false;
    }

    public void TryToBought()
    {
        if (isBought)
            EventsManager.OnSelectFeverMod(feverID);
        else
            Features.TryToBuyFever(feverID, price);
    }
}
