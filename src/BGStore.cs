/*
 * Keeps the background shop UI in step with saved purchases. Awake subscribes to the event hub.
 * When the save is loaded, each list entry is marked bought or not from PlayerPrefs, given its
 * list index as its ID, and the selector is parented under the current background. Later purchase
 * and selection events update that entry and move the selector. The init flag stays false until
 * the first pass ends, so no button sound plays while loading.
 */
using System.Collections.Generic;
using UnityEngine;

public class BGStore : MonoBehaviour
{
    /// <summary>
    /// The list index is the background ID used in the PlayerPrefs keys and in events, so the list
    /// order must match the saved IDs.
    /// </summary>
    public List<BGStoreItem> BGItemList;

    public GameObject BGSelectorObject;

    bool init;

    private void Awake()
    {
        EventsManager.OnSaveLoaded += OnSaveLoaded;
        EventsManager.OnSelectBackground += OnSelectBackground;
        EventsManager.OnBackgroundBought += OnBackgroundBought;
    }

    void OnSaveLoaded()
    {

        for (int i = 0; i < BGItemList.Count; i++)
        {
            if (Features.CheckBackgroundBought(i))
                BackgroundBought(i);
            else
                BackgroundNotBought(i);

            BGItemList[i].Init(i);
        }

        SelectBackground(Features.GetBackgroundActual());

        init = true;
    }

    void OnBackgroundBought(int ID)
    {
        // Features raises this only after a successful purchase, so the entry just flips to
        // bought; selection stays where it was.
        BackgroundBought(ID);
        Dictionary<string, object> fields = new Dictionary<string, object>();
        fields.Add("BackgroundUnlockedID", ID);
        VoodooSauce.TrackCustomEvent("StoreTracking", fields);
    }

    void BackgroundBought(int id)
    {
        if(init)
            SoundManager.PlaySoundFX("BUTTON SHORT", 1);

        BGItemList[id].Bought();
    }

    void BackgroundNotBought(int id)
    {
        BGItemList[id].NotBought();
    }

    void SelectBackground(int id)
    {
        BGSelectorObject.transform.SetParent(BGItemList[id].transform);
    }

    void OnSelectBackground(int id)
    {
        print("init " + init);

        if (init)
            SoundManager.PlaySoundFX("BUTTON SHORT", 1);

        BGSelectorObject.transform.SetParent(BGItemList[id].transform);
        // Sets a fixed offset inside the new parent item, then makes the selector the last sibling
        // so it draws above the item's other children.
        BGSelectorObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(40, -50);
        BGSelectorObject.transform.SetAsLastSibling();
    }
}
