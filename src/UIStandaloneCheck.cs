using Cat.PlataformUtils;
using UnityEngine;

public class UIStandaloneCheck : MonoBehaviour 
{
    void Start()
    {
        // Shown only on the desktop build.
        gameObject.SetActive(!PlatformUtils.IsMobileBuild);
    }
}
