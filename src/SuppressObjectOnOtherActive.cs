/*
 * Keeps suppressed active exactly when suppressor is not active in the hierarchy, checked on
 * enable and every frame.
 */
using UnityEngine;

public class SuppressObjectOnOtherActive : MonoBehaviour {

    public GameObject suppressed;

    public GameObject suppressor;

    void OnEnable()
    {
        suppressed.SetActive(!suppressor.activeInHierarchy);
    }

    void Update()
    {
        suppressed.SetActive(!suppressor.activeInHierarchy);
    }
}
