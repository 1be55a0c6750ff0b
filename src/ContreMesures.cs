using UnityEngine;

/// <summary>
/// A countermeasure: a missile that reaches it explodes and takes it along.
/// </summary>
public class ContreMesures : MonoBehaviour
{
    public void Kill()
    {
        Destroy(gameObject);
    }
}
