using UnityEngine;

public class UIMobileCheck : MonoBehaviour 
{
    void Start()
    {
        // Only activates itself; it cannot enable an object that starts inactive.
        gameObject.SetActive(true);
    }
}
