/*
 * Keeps the fever-mode shop UI in step with saved purchases, in the same way as the background
 * shop. Awake subscribes to the hub. On save load, each entry is marked bought or not, given its
 * index as ID, and the selector is placed under the active fever. Purchase and selection events
 * update the entries and move the selector, and init keeps sounds silent until the first pass is
 * done.
 */
using System.Collections.Generic;
using UnityEngine;

public class FeverStore : MonoBehaviour
{
    /// <summary>
    /// The list index is the fever ID used in PlayerPrefs keys, so the list order must match the
    /// saved IDs.
    /// </summary>
    public List<FeverStoreItem> feverItemList;

    public GameObject feverSelectorObject;

    bool init;

    private void Awake()
    {
        EventsManager.OnSaveLoaded += OnSaveLoaded;
        EventsManager.OnSelectFeverMod += OnSelectFeverMod;
        EventsManager.OnFeverBought += OnFeverBought;
    }

    void OnSaveLoaded()
    {

        for (int i = 0; i < feverItemList.Count; i++)
        {
            if (Features.CheckFeverBought(i))
                FeverBought(i);
            else
                FeverNotBought(i);

            feverItemList[i].Init(i);
        }

        SelectFever(Features.GetFeverActual());

        init = true;
    }

    void OnFeverBought(int ID)
    {
        print("OnFeverBought");
        if (init)
            SoundManager.PlaySoundFX("BUTTON SHORT", 1);

        // Features raises the selection event right after this one, so the selector also moves to
        // the new fever.
        FeverBought(ID);

        Dictionary<string, object> fields = new Dictionary<string, object>();
        fields.Add("FeverUnlockedID", ID);
        VoodooSauce.TrackCustomEvent("StoreTracking", fields);
    }

    void FeverBought(int id)
    {
        feverItemList[id].Bought();
    }

    void FeverNotBought(int id)
    {
        feverItemList[id].NotBought();
    }

    void SelectFever(int id)
    {
        feverSelectorObject.transform.SetParent(feverItemList[id].transform);
    }

    void OnSelectFeverMod(int id)
    {
        if (init)
            SoundManager.PlaySoundFX("BUTTON SHORT", 1);

        feverSelectorObject.transform.SetParent(feverItemList[id].transform);
        // Sets a fixed offset in the new parent, then makes the selector the last sibling so it
        // draws above the item's other children.
        feverSelectorObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(40, -50);
        feverSelectorObject.transform.SetAsLastSibling();
    }
}
