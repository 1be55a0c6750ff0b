/*
 * Applies the inspector's sorting layer and order to this object's Renderer on Awake; does nothing
 * without one.
 */
using UnityEngine;

public class SetSortingLayer : MonoBehaviour
{

    public string sortingLayer;

    public int orderInLayer = 0;

    private void Awake()
    {
        if (GetComponent<Renderer>())
        {
            GetComponent<Renderer>().sortingLayerName = sortingLayer;
            GetComponent<Renderer>().sortingOrder = orderInLayer;
        }
    }

}
