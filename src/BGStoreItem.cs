/*
 * One background shop entry. Bought hides every object in unlockObjects and NotBought shows them.
 * TryToBought selects the background if it is owned, or asks Features to buy it at this item's
 * price, using the ID given by Init.
 */
using UnityEngine;

public class BGStoreItem : MonoBehaviour
{
    public GameObject[] unlockObjects;
    public int price;

    public TMPro.TextMeshProUGUI priceText;

    bool isBought;

    int bgID;

    public void Init(int ID)
    {
        bgID = ID;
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
            EventsManager.OnSelectBackground(bgID);
        else
            Features.TryToBuyBackground(bgID, price);
    }
}
