using UnityEngine;
using UnityEngine.Rendering;

namespace Cat.PlataformUtils
{
    /// <summary>
    /// What the game runs on: a mobile build or not, and whether the engine's splash screen shows.
    /// </summary>
    public static class PlatformUtils
    {
        public static bool IsMobileBuild
        {
            get { return Application.isMobilePlatform; }
        }

        // True while the engine's splash screen is still showing.
        public static bool UnitySplashScreenEnabled
        {
            get { return !SplashScreen.isFinished; }
        }
    }
}
