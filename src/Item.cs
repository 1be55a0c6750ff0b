/*
 * Holds a plane icon and prefab, and on Awake routes clicks on its Button component to
 * SelectPlane.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Inventory/List", order = 1)]
public class Item : MonoBehaviour
{
    public Sprite icon;
    public GameObject planePrefab;

    private void Awake()
    {
        GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
        {
            SelectPlane();
        });
    }

    void SelectPlane()
    {

    }
}
