using UnityEngine;
using UnityEngine.Rendering;

namespace Cat.PlataformUtils
{
	public static class PlatformUtils
	{
		public static bool IsMobileBuild {
			get { return Application.isMobilePlatform; }
		}

		// True while the engine's splash screen is still showing.
		public static bool UnitySplashScreenEnabled {
			get { return !SplashScreen.isFinished; }
		}
	}
}
