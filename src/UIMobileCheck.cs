using Cat.PlataformUtils;
using UnityEngine;

public class UIMobileCheck : MonoBehaviour 
{
    void Start()
    {
        // Shown only on the phone build.
        gameObject.SetActive(PlatformUtils.IsMobileBuild);
    }
}
