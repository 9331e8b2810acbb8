using UnityEngine;

public class UIStandaloneCheck : MonoBehaviour 
{
    void Start()
    {
        // Hides this object as soon as it starts.
        gameObject.SetActive(false);
    }
}
